// A message to the player on screen.
public class ScreenInfo
{
    public static void AddInfo(string info)
    {
        MessageManger.AddNewInfo(info);
    }
}
