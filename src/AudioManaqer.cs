using UnityEngine;
using UnityEngine.Audio;

public class AudioManaqer : BaseLibrary.AudioManaqerBase<AudioManaqer>
{
    protected override void Start()
    {
        base.Start();
    }
}
