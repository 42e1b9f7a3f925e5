// Stand-in for the Taptic haptics plug-in: this machine has no vibration motor, so it only says so.
public static class Taptic
{
    public static void Light() => UnityEngine.Debug.Log("Taptic: light tap");
}
