// Stand-in for Zenject (a small working replacement written from this project's callers): factories.
namespace Zenject
{
    /// <summary>Makes a new TValue through the container that injected it (BindFactory binds it AsSingle).</summary>
    public class PlaceholderFactory<TValue>
    {
        [Inject] private DiContainer Container { get; set; }

        public virtual TValue Create()
        {
            return Container.Instantiate<TValue>();
        }
    }

    /// <summary>Makes a new TValue through the container, with the parameter given to its constructor.</summary>
    public class PlaceholderFactory<TParam, TValue>
    {
        [Inject] private DiContainer Container { get; set; }

        public virtual TValue Create(TParam param)
        {
            return Container.Instantiate<TValue>(new object[] { param });
        }
    }
}
