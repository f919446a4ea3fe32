// Stand-in for Unity's UnityEngine.QualitySettings: settings kept as values.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
