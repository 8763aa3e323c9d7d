using UnityEngine;

/// <summary>
/// Chapter 2-4, the desktop. IconScript reports icons dropped on the Recycle bin (only VS and VIM
/// get there) and icons opened. Each is told to the icon's step (or the running step) as an FSM
/// event named after the icon type: "VS_MOVED_TO_RECYCLE", "VIM_MOVED_TO_RECYCLE", then
/// "ALL_MOVED_TO_RECYCLE" once both are in the bin; "VS_OPEN", "NOTEPAD_OPEN", "RECYCLE_OPEN" and
/// so on for an opened icon.
/// </summary>
public class Chapter2_4Manager : ChapterBaseManager
{
    bool vsInRecycle;
    bool vimInRecycle;

    /// <summary>
    /// The icon leaves the desktop.
    /// </summary>
    public void IconDraggedToRecycle(GameObject icon)
    {
        IconScript.IconType type = icon.GetComponent<IconScript>().iconType;
        Step step = StepOf(icon);
        icon.SetActive(false);

        if (type == IconScript.IconType.VS)
            vsInRecycle = true;
        else if (type == IconScript.IconType.VIM)
            vimInRecycle = true;

        MiscUtil.SendFSMEvent(step, type + "_MOVED_TO_RECYCLE");
        if (vsInRecycle && vimInRecycle)
            MiscUtil.SendFSMEvent(step, "ALL_MOVED_TO_RECYCLE");
    }

    public void IconOpen(GameObject icon)
    {
        IconScript.IconType type = icon.GetComponent<IconScript>().iconType;
        MiscUtil.SendFSMEvent(StepOf(icon), type + "_OPEN");
    }

    Step StepOf(GameObject icon)
    {
        Step step = MiscUtil.GetStep(icon);
        if (step == null)
            step = GetCurrentStep();
        return step;
    }
}
