// The 3D object system of the game (gameSystem.GSYS): the battle models and their materials.
using UnityEngine;

public partial class gameSystem
{
	public class GSYS_WORK
	{
		public GameObject[] cobj_data_obj = new GameObject[64];	// 0..7 party, 8.. enemies, KEY_DIR_SC_UP.. shadows
		public int res_unload_req_flg;		// 1 asks for Resources.UnloadUnusedAssets
		public bool game_btl_flg;		// true while a battle runs
		public bool emy_tex_png_flg;
		public bool btl_release_tex_flg;
		public bool btl_release_tex_flg2;

		// Loads a model by path into slot obj_idx; no model ships (the engine stand-in hands out a blank
		// texture for it), so an empty object with a renderer and an animation stands in.
		public void fbx_data_read (int obj_idx, string path)
		{
			if (cobj_data_obj[obj_idx] != null) Object.Destroy(cobj_data_obj[obj_idx]);
			GameObject obj = Resources.Load(path) as GameObject;
			if (obj == null) {
				obj = new GameObject();
				obj.name = path;
				obj.AddComponent<MeshRenderer>();
				obj.AddComponent<Animation>();
			}
			cobj_data_obj[obj_idx] = obj;
		}
		// Puts texture tex_no on every renderer of slot obj_idx.
		public void set_material (int obj_idx, int tex_no, int dblend, int flg, int reset_mode)
		{
			gameSystem gs = Glb.Wk.game_system;
			if (cobj_data_obj[obj_idx] == null) return;
			foreach (Renderer r in cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>()) {
				r.materials = new Material[] { gs.makeMaterial(0, 1, dblend, 1, 1, 0, 0, tex_no, reset_mode) };
			}
		}
		// Hangs slot child_idx under slot parent_idx.
		public void obj_parent_set (int child_idx, int parent_idx, string node_name)
		{
			if (cobj_data_obj[child_idx] == null || cobj_data_obj[parent_idx] == null) return;
			cobj_data_obj[child_idx].transform.parent = cobj_data_obj[parent_idx].transform;
		}
	}
	public GSYS_WORK GSYS = new GSYS_WORK();
}
