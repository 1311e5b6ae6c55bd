/*
 * Base class for the playable characters: subclasses override the five animation hooks with their
 * own clips, and the inspector-set state decides which hook runs. Start plays that hook once when
 * the object starts and StartAnimation replays it on demand. Characters with skills override
 * Setting to cache the GameScene before Skill is called; the base hooks do nothing.
 */
using UnityEngine;

public class Character : Context
{
    public enum State
    {
        Default,
        Clear,
        Fail,
        Provoke,
        Appear,
    }

    /// <summary>
    /// Assigned in the inspector; every subclass calls Play on it, so it must be set.
    /// </summary>
    public Animator animator;
    public State state;

    /// <summary>
    /// Set by Setting overrides and stays null for characters that do not override it.
    /// </summary>
    [HideInInspector]
    public GameScene gameMgr;

    // Use this for initialization
    void Start()
    {
        switch(state)
        {
            case State.Default:
                defaultAnimation();
                break;
            case State.Clear:
                clearAnimation();
                break;
            case State.Fail:
                failAnimation();
                break;
            case State.Provoke:
                provokeAnimation();
                break;
            case State.Appear:
                appearAnimation();
                break;
        }
	}
	
    /// <summary>
    /// Same dispatch as Start, for callers that change state after startup.
    /// </summary>
    public void StartAnimation()
    {
        switch (state)
        {
            case State.Default:
                defaultAnimation();
                break;
            case State.Clear:
                clearAnimation();
                break;
            case State.Fail:
                failAnimation();
                break;
            case State.Provoke:
                provokeAnimation();
                break;
            case State.Appear:
                appearAnimation();
                break;
        }
    }

    public virtual void Setting(GameScene mgr)
    {

    }

    public virtual void Skill()
    {

    }

    public virtual void defaultAnimation()
    {

    }

    public virtual void clearAnimation()
    {

    }

    public virtual void failAnimation()
    {

    }

    public virtual void provokeAnimation()
    {

    }

    public virtual void appearAnimation()
    {

    }
}
