/*
 * Plays one shared merge particle system after moving it to the requested world position; the
 * first instance to wake becomes the static Instance.
 */
using UnityEngine;

public class GlobalParticleManager : MonoBehaviour
{
  [SerializeField] ParticleSystem mergingParticle;

  public static GlobalParticleManager Instance { get; private set; }
  private void Awake()
  {
    if(Instance == null)
      Instance = this;
  }

  public void PlayMergingParticle(Vector3 _targetPos)
  {
    mergingParticle.transform.position = _targetPos;
    mergingParticle.Play();
  }
}
