using System;

namespace DMF.Config
{
    /// <summary>Resolves a server object by its contract type.</summary>
    public interface IObjectProvider
    {
        object GetObject(Type type);
    }
}
