namespace MelriNo.Forms
{

    public enum ProgressSequenceEnum
    {
        Sequence,
        DirectAnimation,
        DirectProgress
    }

}
