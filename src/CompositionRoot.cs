/*
 * Wraps a private Ninject kernel that hosts a language server proxy and a gateway behind one
 * object. The constructor loads InjectModule, binds the host's error handler, log agent and
 * message bus as constants, then resolves the proxy and the gateway. Afterwards each agent member
 * forwards to the proxy and each gateway member forwards to the gateway, so the class keeps no
 * state beyond those two references.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;

using MicroKernel;

using LanguageServerGateway.Contract;
using LanguageServerProxy;

using FunctionalCollections;

using AgentModel;
using AgentModel.Contract;

using MessageBus;

using Ninject;

using LanguageServerProxy.Messages;

namespace LanguageServerProxy.Root
{
    [CoreService("LanguageServerProxy")]
    public sealed class CompositionRoot : IReplyAgent<ILanguageServerMessage>, ILanguageServerGateway
    {
        private readonly LanguageServerProxy _proxy;
        private readonly LanguageServerGateway _gateway;

        public CompositionRoot(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IMessageBus messageBus)
        {
            // Each CompositionRoot builds its own kernel, so its singletons are shared only by
            // objects resolved from this instance.
            IKernel kernel = new StandardKernel(new InjectModule());
            // These constant bindings come before the Get calls below, since resolving the proxy
            // or the gateway may need them.
            kernel.Bind<IAgent<Exception>>().ToConstant(errorHandler).InSingletonScope();
            kernel.Bind<IAgent<LogMessage>>().ToConstant(logAgent).InSingletonScope();
            kernel.Bind<IMessageBus>().ToConstant(messageBus).InSingletonScope();
            // LanguageServerProxy is bound in singleton scope, so any later resolution from this
            // kernel returns this same instance.
            _proxy = kernel.Get<LanguageServerProxy>();
            // InjectModule has no binding for LanguageServerGateway, so this relies on the
            // kernel's implicit self-binding of concrete classes.
            _gateway = kernel.Get<LanguageServerGateway>();
        }

        public Task Send(ILanguageServerMessage message)
        {
            return _proxy.Send(message);
        }

        public void Post(ILanguageServerMessage message)
        {
            _proxy.Post(message);
        }

        public StopWaiting Stop()
        {
            return _proxy.Stop();
        }

        public string Name { get => _proxy.Name; }

        public Task<TResult> Ask<TResult>(ILanguageServerMessage message)
        {
            return _proxy.Ask<TResult>(message);
        }

        public Task<FList<CompletionItem>> GetCompletion(ChannelLocation channelLocation, string allInputText, uint position)
        {
            return _gateway.GetCompletion(channelLocation, allInputText, position);
        }

        public Task<Guid> RegisterControl(ChannelProperty channelProperty, string allInputText)
        {
            return _gateway.RegisterControl(channelProperty, allInputText);
        }

        public Task UnregisterControl(Guid controlUId)
        {
            return _gateway.UnregisterControl(controlUId);
        }

        public Task TextChanged(Guid controlUId, string allInputText)
        {
            return _gateway.TextChanged(controlUId, allInputText);
        }

        public Task<FList<CompletionItem>> GetCompletion(Guid controlUId, uint position)
        {
            return _gateway.GetCompletion(controlUId, position);
        }

        public Task UpdateControl(Guid controlUId, ChannelProperty channelProperty, string allInputText)
        {
            return _gateway.UpdateControl(controlUId, channelProperty, allInputText);
        }

        public Task<FList<Diagnostic>> PullDiagnostic(Guid controlUId)
        {
            return _gateway.PullDiagnostic(controlUId);
        }

        /// <summary>
        /// Only the gateway is reset; the proxy is untouched.
        /// </summary>
        public void Reset()
        {
            _gateway.Reset();
        }
    }
}
