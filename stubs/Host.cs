// Stands in for the host's libraries.

namespace MicroKernel
{
    public class CoreServiceAttribute : Attribute
    {
        public CoreServiceAttribute(string name)
        {
        }
    }
}

namespace MessageBus
{
    public interface IMessageBus;
}

namespace FunctionalCollections
{
    public class FList<T>(IEnumerable<T> items) : System.Collections.ObjectModel.ReadOnlyCollection<T>(items.ToList());
}

namespace AgentModel.Contract
{
    public interface IAgent<T>;

    public interface IReplyAgent<T> : IAgent<T>;
}

namespace AgentModel
{
    public class LogMessage;

    public record StopWaiting(Task Stopped);

    public abstract class BaseReplyAgent<T> : Contract.IReplyAgent<T>
    {
        public abstract string Name { get; }

        public abstract Task Send(T message);

        public abstract Task<TResult> Ask<TResult>(T message);

        public abstract StopWaiting Stop();

        public void Post(T message) => _ = Send(message);
    }
}
