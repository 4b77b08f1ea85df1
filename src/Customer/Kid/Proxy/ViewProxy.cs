namespace Customer.Kid.Proxy
{
    /// <summary>
    /// The Slob's View serves every level, the Kid's too.
    /// </summary>
    public class ViewProxy : Slob.Proxy.ViewProxy
    {
    }
}
