// The start: plays Unity's part for the two scripts. It builds the scene in code, plays one-second frames,
// loads the scene again halfway, as a game does at its next level, and asks for a StartApp ad once.
using UnityEngine;

public static class Program
{
    public static void Main (string[] args)
    {
        // An argument that is not a number makes int.Parse throw.
        var seconds = args.Length > 0 ? int.Parse (args[0]) : 180;
        for (var second = 0; second < seconds; second++)
        {
            // With the default 180 the scene loads at seconds 0 and 90; with one second both tests
            // give 0, so it loads only once.
            if (second == 0 || second == seconds / 2)
            {
                Debug.Log ("Loading the scene");
                Host.LoadScene (() => BuildScene ());
            }
            if (second == seconds / 4)
            {
                AdsHandler.GetInstance ().StartAppDisplay ();
            }
            Host.Frame (1);
        }
    }

    public static GameObject BuildScene ()
    {
        var adsHandlerObject = new GameObject ("AdsHandlerObject");
        adsHandlerObject.AddComponent<AdsHandler> ();
        adsHandlerObject.AddComponent<DontDestroy> ();
        return adsHandlerObject;
    }
}
