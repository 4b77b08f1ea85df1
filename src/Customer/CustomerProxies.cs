// No module of their own was shipped for the Clown, Family, MovieStar, Robber and WarHero levels:
// their controllers call exactly the Slob's proxy members, and the Slob's module is the fullest, so
// each level's proxies are the Slob's.
namespace Customer.Clown.Proxy
{
    public class GameProxy : Slob.Proxy.GameProxy { }
    public class ViewProxy : Slob.Proxy.ViewProxy { }
}

namespace Customer.Family.Proxy
{
    public class GameProxy : Slob.Proxy.GameProxy { }
    public class ViewProxy : Slob.Proxy.ViewProxy { }
}

namespace Customer.MovieStar.Proxy
{
    public class GameProxy : Slob.Proxy.GameProxy { }
    public class ViewProxy : Slob.Proxy.ViewProxy { }
}

namespace Customer.Robber.Proxy
{
    public class GameProxy : Slob.Proxy.GameProxy { }
    public class ViewProxy : Slob.Proxy.ViewProxy { }
}

namespace Customer.WarHero.Proxy
{
    public class GameProxy : Slob.Proxy.GameProxy { }
    public class ViewProxy : Slob.Proxy.ViewProxy { }
}
