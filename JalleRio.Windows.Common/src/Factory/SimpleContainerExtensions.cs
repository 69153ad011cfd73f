using Caliburn.Micro;

namespace JalleRio.Windows.Common.Factory
{
    public static class SimpleContainerExtensions
    {
        /// <summary>
        /// Makes <typeparamref name="TService"/> resolve to whatever
        /// <typeparamref name="TImplementation"/> resolves to at that moment, so a singleton
        /// registered under one interface is handed out under another as the same object.
        /// </summary>
        public static SimpleContainer RegisterImplementation<TService, TImplementation>(this SimpleContainer container)
            where TImplementation : TService
        {
            container.RegisterHandler(typeof(TService), null, c => c.GetInstance(typeof(TImplementation), null));
            return container;
        }
    }
}
