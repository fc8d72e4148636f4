// Stand-in for SMARTInkWindowTracker.WindowEvaluationClass of the maker's window tracker library:
// how the tracker classes a window, which picks the toolbar's tool set (Office, excluded, the
// maker's other programs, plain desktop).
namespace SMARTInkWindowTracker
{
    public enum WindowEvaluationClass
    {
        Unknown,
        None,
        EvalNONE,
        EvalMSO,
        EvalBLACKLIST,
        NotOffice,
        MST,
        CTLocked,
        MasterControl,
        LockdownProfile,
        ActivPrimary,
        ActivPrimaryNoWB,
        Booster,
        Helpers,
        StudentPen
    }
}
