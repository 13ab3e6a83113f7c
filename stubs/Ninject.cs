// Stands in for Ninject, which isn't served here.
using Ninject.Modules;

namespace Ninject
{
    public interface IKernel
    {
        Binding<T> Bind<T>();

        T Get<T>();
    }

    public class StandardKernel : IKernel
    {
        internal readonly Dictionary<Type, Func<object>> Bindings = new();

        public StandardKernel(NinjectModule module)
        {
            module.Kernel = this;
            module.Load();
        }

        public Binding<T> Bind<T>() => new(this);

        public T Get<T>() => (T)Get(typeof(T));

        private object Get(Type type) => Bindings.TryGetValue(type, out var make) ? make() : Create(type);

        internal object Create(Type type)
        {
            // An unbound interface has no constructor, so MaxBy gives null and this stub throws a
            // NullReferenceException, whereas Ninject throws an ActivationException.
            var constructor = type.GetConstructors().MaxBy(c => c.GetParameters().Length);
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }
    }

    public class Binding<T>(StandardKernel kernel)
    {
        public Binding<T> ToSelf() => To(() => kernel.Create(typeof(T)));

        public Binding<T> ToConstant(T value) => To(() => value);

        public Binding<T> ToMethod(Func<IKernel, T> method) => To(() => method(kernel));

        public void InSingletonScope()
        {
            var once = new Lazy<object>(kernel.Bindings[typeof(T)]);
            To(() => once.Value);
        }

        private Binding<T> To(Func<object> make)
        {
            kernel.Bindings[typeof(T)] = make;
            return this;
        }
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        internal IKernel Kernel;

        public abstract void Load();

        protected Binding<T> Bind<T>() => Kernel.Bind<T>();
    }
}
