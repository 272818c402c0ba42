// The particle spawner on the scene object "Particle2": each request makes a named effect object. An unnamed
// one is a battle effect that plays for its life and then ends, telling the game (req_efe_idx) that one
// effect less is running; a named one (efe_tag<N>, efe_wait<N>) stays until the game removes it.
using System.Collections.Generic;
using UnityEngine;

public class ParticleScript2 : MonoBehaviour
{
	const int LIFE = 20;	// frames an effect plays
	readonly List<GameObject> playing = new List<GameObject>();
	readonly List<int> life = new List<int>();

	public void make_particle2 (string name, float x, float y, float z, float sx, float sy, float sz,
		float rot_y, float z_vec, Vector3 tag, Vector3 tag2, string par_name)
	{
		GameObject obj = new GameObject();
		obj.name = par_name == "" ? name : par_name;
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.localScale = new Vector3(sx, sy, sz);
		obj.transform.rotation = Quaternion.Euler(0f, rot_y, 0f);
		if (par_name == "") { playing.Add(obj); life.Add(LIFE); }
	}

	void Update ()
	{
		for (int i = playing.Count - 1; i >= 0; i--) {
			if (--life[i] > 0) continue;
			Object.Destroy(playing[i]);
			playing.RemoveAt(i);
			life.RemoveAt(i);
			Glb.Wk.game_system.req_efe_idx--;
		}
	}
}
