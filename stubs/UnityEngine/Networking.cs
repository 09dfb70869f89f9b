// Stand-in for Unity's web access (WWW, UnityEngine.Networking): there is no network, every request fails.
namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url) { error = "Cannot resolve destination host: " + url; }

        public string error { get; private set; }
    }
}

namespace UnityEngine.Networking
{
    // The game only imports this namespace.
    class UnityWebRequest { }
}
