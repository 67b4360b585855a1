namespace MelriNo.Forms
{

    public enum FooterButtonEnum
    {
        None,
        Ok,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        Apply,
        Refresh,
        Open,
        Close,
        Next,
        Back,
        Begin,
        Finnish,
        Save,
        Load,
        Transmit,
        Receive,
        Start,
        Stop,
        ApplicationSpecific
    }

}
