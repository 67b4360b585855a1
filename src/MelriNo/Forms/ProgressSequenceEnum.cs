/*
 * Only three distinct values exist: Sequence, DirectAnimation and DirectProgress. Every other name
 * is an alias of Sequence or DirectProgress. MessageHeaderClass.StartProgress therefore treats
 * each alias exactly like its value, and code cannot tell the aliases apart.
 */
namespace MelriNo.Forms
{

    public enum ProgressSequenceEnum
    {
        Sequence,
        DirectAnimation,
        DirectProgress,
        OnlyProgress = DirectProgress,
        ProgressAndReceipt = DirectProgress,
        Determinate = DirectProgress,
        Dialog = DirectProgress,
        First = Sequence,
        All = Sequence,
        Multi = Sequence,
        Silent = Sequence,
        Start = Sequence,
        Middle = Sequence,
        ForceQueueEnd = Sequence,
        Asynchronous = Sequence,
        Multiple = Sequence,
        NonBlockingProgressWindow = Sequence,
        ReadWrite = Sequence,
        RunSequential = Sequence,
        Standard = Sequence,
        ShowProgressDialogOnTimeout = Sequence,
        ReadReconnect = Sequence,
        MeasuringValues = Sequence
    }

}
