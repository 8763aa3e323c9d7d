/// <summary>
/// Signature for any callable step that takes a WorkflowManager and returns nothing.
/// </summary>
public delegate void Workflow(WorkflowManager wm);
