/*
 * Destroys its own GameObject when EffectEnd is called.
 */
using UnityEngine;

public class Gomsik_Hulk_SkillEffect : MonoBehaviour
{
    public void EffectEnd()
    {
        Destroy(gameObject);
    }
}
