using UnityEngine;

/// <summary>
/// The player's vehicle as the menus see it: stopped and set upright for a continue, engine sound
/// back on after it.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Vehicle : MonoBehaviour
{
	public AudioSource engineSound;

	public void Stop()
	{
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Puts a crashed vehicle back on its wheels, keeping its heading.
	/// </summary>
	public void ResumeFromContinue()
	{
		transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
	}

	public void SoundOn()
	{
		engineSound.mute = GameManager.instance.settings.muteFX;
		engineSound.Play();
	}
}
