/*
 * The game's audio manager singleton. Its Start only runs the base class setup, which builds the
 * source pool.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : BaseLibrary.AudioManagerBase<AudioManager>
{
    protected override void Start()
    {
        base.Start();
    }
}
