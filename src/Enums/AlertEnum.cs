namespace VelteVel.Enums
{
    // Seconds a MyMessage box stays open: 0 waits for OK.
    public enum AlertEnum
    {
        danger = 0,
        success = 3
    }
}
