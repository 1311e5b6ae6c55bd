/*
 * Destroys its own GameObject when EffectEnd is called, removing the effect.
 */
using UnityEngine;

public class Mongnyang_BombMaster_SkillEffect : MonoBehaviour
{
    public void EffectEnd()
    {
        Destroy(this.gameObject);
    }
}
