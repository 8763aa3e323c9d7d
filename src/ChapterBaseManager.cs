using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chapter's manager, on the scene's object tagged "ChapterManager". Start runs the steps in
/// order: each step's StepProcess, and a finished step hands on to the next.
/// </summary>
public class ChapterBaseManager : MonoBehaviour
{
    /// <summary>
    /// The step objects in play order. They may start inactive; a step shows itself when it runs.
    /// </summary>
    public GameObject[] steps;

    /// <summary>
    /// The GUI's Bell and the subtitle's Text, found in the GUI canvas (tagged "CanvasGUIPixel").
    /// </summary>
    [HideInInspector]
    public GameObject bell;
    [HideInInspector]
    public Text subtitleText;

    protected WorkflowManager mainWM;

    /// <summary>
    /// The step now running, -1 before the first.
    /// </summary>
    protected int currentStepIndex = -1;

    protected void Awake()
    {
        GameObject gui = GameObject.FindGameObjectWithTag("CanvasGUIPixel");
        if (gui == null)
            return;
        // includeInactive is true because the bell and the subtitle may be hidden when this runs.
        Bell b = gui.GetComponentInChildren<Bell>(true);
        if (b != null)
            bell = b.gameObject;
        Subtitle subtitle = gui.GetComponentInChildren<Subtitle>(true);
        if (subtitle != null)
            subtitleText = subtitle.GetComponent<Text>();
    }

    protected void Start()
    {
        mainWM = new WorkflowManager();
        if (steps != null)
        {
            for (int i = 0; i < steps.Length; i++)
            {
                int index = i;
                mainWM.AddWork((WorkflowManager wm) =>
                {
                    currentStepIndex = index;
                    steps[index].GetComponent<Step>().StepProcess(wm);
                });
            }
        }
        mainWM.Begin();
    }

    /// <summary>
    /// The Step of the step now running, or null.
    /// </summary>
    protected Step GetCurrentStep()
    {
        if (steps == null || currentStepIndex < 0 || currentStepIndex >= steps.Length)
            return null;
        return steps[currentStepIndex].GetComponent<Step>();
    }

    public void ShowBell()
    {
        if (bell != null)
            bell.GetComponent<Bell>().Show(true);
    }
}
