// Stand-in for the Wwise sound engine: posting an event writes it to the console, and the MIDI
// callback info is plain data.
using System;

public enum AkMIDIEventTypes { NOTE_OFF = 0x80, NOTE_ON = 0x90, CONTROLLER = 0xB0, PROGRAM_CHANGE = 0xC0, PITCH_BEND = 0xE0 }

public class AkMIDIEventCallbackInfo
{
    public AkMIDIEventTypes byType;
    public byte byChan, byOnOffNote, byVelocity;
}

public static class AkSoundEngine
{
    public static void PostEvent(string eventName, UnityEngine.GameObject gameObject)
    {
        Console.WriteLine("Wwise event " + eventName + " on " + gameObject.name);
    }
}
