/// <summary>
/// XInput gamepads. A number is a count of controllers for KeyManager.GetMultipleAxis, which reads
/// the axes "name0" up to "name" + (count - 1): First reads the first controller only.
/// </summary>
public static class XboxController
{
    public static class XInput2
    {
        public static class Controlers
        {
            public static class Number
            {
                public const int First = 1;
            }
        }
    }
}
