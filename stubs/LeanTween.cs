// Stand-in for the LeanTween tweening library: move and rotate tweens run over time by a hidden runner
// object ticked every frame; cancel drops a game object's tweens unfinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject gameObject;
    internal Vector3 from, to;
    internal bool rotation;
    internal float start, time;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static Runner runner;

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(t => t.gameObject == gameObject);
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(gameObject, gameObject.transform.position, to, time, false);

    // Turns each angle the short way round.
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 turn = gameObject.transform.rotation.eulerAngles - to;
        return Add(gameObject, to + new Vector3(Shortest(turn.x), Shortest(turn.y), Shortest(turn.z)), to, time, true);
    }

    private static float Shortest(float degrees) => ((degrees % 360) + 540) % 360 - 180;

    private static LTDescr Add(GameObject gameObject, Vector3 from, Vector3 to, float time, bool rotation)
    {
        if (runner == null) runner = new GameObject("~LeanTween").AddComponent<Runner>();
        var tween = new LTDescr { gameObject = gameObject, from = from, to = to, rotation = rotation, start = Time.time, time = time };
        tweens.Add(tween);
        return tween;
    }

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            foreach (LTDescr t in tweens.ToArray())
            {
                if (t.gameObject == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                float progress = Math.Min(1f, (Time.time - t.start) / t.time);
                Vector3 value = Vector3.Lerp(t.from, t.to, progress);
                if (t.rotation) t.gameObject.transform.rotation = Quaternion.Euler(value);
                else t.gameObject.transform.position = value;
                if (progress < 1f) continue;
                tweens.Remove(t);
                t.onComplete?.Invoke();
            }
        }
    }
}
