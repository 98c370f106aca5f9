namespace OptimaSDKLib.Base
{
    using CDNBase;

    /// <summary>
    /// Base of the business objects: each works in its own session of the logged-in operator.
    /// </summary>
    public class OptimaObjBase
    {
        protected IAdoSession Sesja { get; private set; }

        public OptimaObjBase(ILogin login)
        {
            Sesja = login.CreateSession();
        }
    }
}
