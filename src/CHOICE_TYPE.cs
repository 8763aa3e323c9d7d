/// <summary>
/// Enumerates three choice kinds, A, B and C, implicitly numbered 0 to 2.
/// </summary>
public enum CHOICE_TYPE
{
    A,
    B,
    C,
}
