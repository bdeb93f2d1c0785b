namespace UnityDI
{
    /// <summary>
    /// Internal non-generic twin of IObjectProvider&lt;T&gt;: GetObject returns object from a
    /// Container.
    /// </summary>
    internal interface IProviderWrapper
    {
        object GetObject(Container container);
    }
}
