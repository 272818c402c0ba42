// The particle spawner on the scene object "Particle2": each request makes a named effect object.
using UnityEngine;

public class ParticleScript2 : MonoBehaviour
{
	public void make_particle2 (string name, float x, float y, float z, float sx, float sy, float sz,
		float rot_y, float z_vec, Vector3 tag, Vector3 tag2, string par_name)
	{
		GameObject obj = new GameObject();
		obj.name = par_name;
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.localScale = new Vector3(sx, sy, sz);
		obj.transform.rotation = Quaternion.Euler(0f, rot_y, 0f);
	}
}
