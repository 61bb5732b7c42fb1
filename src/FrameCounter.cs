/*
 * Draws a red debug overlay while the FRAMECOUNTER feature is enabled: the main mode stack with
 * nested edit modes, frame rate, longest recent frame time, managed memory, and the static PrintMe
 * items. Update appends a timestamped record each frame and calls CalcFps, which sets fps and
 * maxDeltaTime and prunes old records; OnGUI only reads them. Start seeds the list so Update
 * always has a previous record to measure from.
 */
using System.Collections.Generic;
using Managers;
using Modi;
using UnityEngine;

public class FrameCounter : MonoBehaviour
{
    private class FrameInfo
    {
        public FrameInfo(float recordedTime, float deltaTime)
        {
            RecordedTime = recordedTime;
            DeltaTime = deltaTime;
        }

        public float RecordedTime { get; private set; }
        public float DeltaTime { get; private set; }
    }

    public int CalcFPSForLastXFrames = 20;
    private float fps;

    private List<FrameInfo> frameInfos = new List<FrameInfo>();
    private float maxDeltaTime;
    /// <summary>
    /// Any code may assign this; OnGUI prints each element's ToString on the right, and a null
    /// element would throw there.
    /// </summary>
    public static System.Collections.ICollection PrintMe;

    private void Start()
    {
        frameInfos.Add(new FrameInfo(Time.realtimeSinceStartup, 0));
    }

    private void OnGUI()
    {
        if (!Managers.AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.FRAMECOUNTER))
        {
            return;
        }

        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUI.color = Color.red;
        GUILayout.BeginVertical();
        UIMainModus uiMainModus = Managers.AppManager.UIMainModus;
        if (uiMainModus != null)
        {
            foreach (var modus in uiMainModus.InternalModusStack)
            {
                GUILayout.Label("Main: " + modus.ToString());
                ExclusiveState<EditModus> editModus = modus is ProgrammingCanvasModus ? (modus as ProgrammingCanvasModus).EditModus : null;
                // A LobbyModus overrides the canvas check; any other mode lists no edit modes.
                editModus = modus is LobbyModus ? (modus as LobbyModus).EditModus : editModus;
                if (editModus != null)
                {
                    foreach (var editM in editModus.InternalModusStack)
                    {
                        GUILayout.Label("  - " + editM.ToString());
                    }
                }
            }
        }

        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Label("FPS: ");
        GUILayout.Label("maxDeltaTime: ");
        GUILayout.Label("RAM: ");
        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        GUILayout.Label(fps.ToString(System.Globalization.CultureInfo.InvariantCulture));
        GUILayout.Label(maxDeltaTime.ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
        GUILayout.Label(GetRam());
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();
        if (PrintMe != null)
        {
            foreach (var p in PrintMe)
            {
                GUILayout.Label(p.ToString());
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    private void Update()
    {
        if (!Managers.AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.FRAMECOUNTER))
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        // Real seconds since the last record; while the feature is off nothing is recorded, so the
        // first frame after re-enabling sees the whole pause.
        float millisecondsPassed =
            Time.realtimeSinceStartup - frameInfos[frameInfos.Count - 1].RecordedTime;
        // Gaps above 0.35 seconds replace Time.deltaTime, so a long stall counts at its full real
        // length.
        if (millisecondsPassed > 0.35f) deltaTime = millisecondsPassed;
        frameInfos.Add(new FrameInfo(Time.realtimeSinceStartup, deltaTime));
        CalcFps();
    }

    private void CalcFps()
    {
        // Until more records than CalcFPSForLastXFrames exist, fps and maxDeltaTime keep their
        // last values, zero at first.
        if (frameInfos.Count <= CalcFPSForLastXFrames) return;

        maxDeltaTime = 0;
        float lastFPSDesiredTime = Time.realtimeSinceStartup - 5f;
        float totalTimeInLastXFrames = 0;
        for (int i = frameInfos.Count - 1; i >= 0; --i)
        {
            FrameInfo frameInfo = frameInfos[i];
            float deltaTime = frameInfo.DeltaTime;

            // Only indices above Count minus CalcFPSForLastXFrames are summed, e.g. Count 30 and
            // 20 sums indices 11 to 29.
            if (i > frameInfos.Count - CalcFPSForLastXFrames)
                totalTimeInLastXFrames += deltaTime;

            if (deltaTime > maxDeltaTime)
                maxDeltaTime = deltaTime;

            if (lastFPSDesiredTime > frameInfo.RecordedTime)
            {
                // Removes all records older than this one but keeps it, so maxDeltaTime spans a
                // little over five seconds; nothing older remains to walk.
                frameInfos.RemoveRange(0, i);
                break;
            }
        }

        float averageTime = totalTimeInLastXFrames / CalcFPSForLastXFrames;
        fps = 1.0f / averageTime;
    }

    private string GetRam()
    {
        long memory = System.GC.GetTotalMemory(false);
        // F gives two decimals, e.g. 52,428,800 bytes shows 52.43mb.
        return (memory / 1000000.0f).ToString("F", System.Globalization.CultureInfo.InvariantCulture) + "mb";
    }
}
