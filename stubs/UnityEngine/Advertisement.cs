// Stand-in for the ad service: a placeholder ad is always loaded, and showing it only prints.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static void Show() => System.Console.WriteLine("ad shown");
    }
}
