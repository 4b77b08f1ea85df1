/*
 * Callback signatures taking either no arguments or a single Unity object.
 */
namespace Common.Utils
{
    public delegate void OnTimesUp();
    public delegate void OnTimesUpCall(UnityEngine.Object  obj);
}
