/*
 * Starts a language server process and talks JSON-RPC with it over the process's redirected
 * standard input and output. The constructor finishes the initialize handshake before it returns.
 * After that, Send issues notifications with no reply, Ask issues requests and awaits the typed
 * result, and Stop kills the process.
 */
using System.Diagnostics;
using AgentModel;
using LanguageServerProxy.Messages;
using StreamJsonRpc;

namespace LanguageServerProxy;

public class LanguageServerProxy : BaseReplyAgent<ILanguageServerMessage>
{
    private readonly Process _process;
    private readonly JsonRpc _rpc;

    public LanguageServerProxy(Root.CommandLineArguments arguments)
    {
        var words = arguments.LanguageServer;
        // Entry 0 after the flag is skipped. Entry 1 is the executable and the rest are its
        // arguments, so at least two entries are needed; for example, "x srv --stdio" starts srv
        // with --stdio.
        _process = Process.Start(new ProcessStartInfo(words[1], words[2..]) { RedirectStandardInput = true, RedirectStandardOutput = true });
        _rpc = JsonRpc.Attach(_process.StandardInput.BaseStream, _process.StandardOutput.BaseStream);
        // Blocks until the server answers initialize, because the initialized notification may
        // only follow that reply. The empty diagnostic object declares support for pulled
        // diagnostics.
        Ask<object>(new LanguageServerMessage("initialize", new { capabilities = new { textDocument = new { diagnostic = new { } } } })).Wait();
        Send(new LanguageServerMessage("initialized", new { })).Wait();
    }

    public override string Name => "LanguageServerProxy";

    public override Task Send(ILanguageServerMessage message) => _rpc.NotifyWithParameterObjectAsync(message.Method, message.Parameters);

    public override Task<TResult> Ask<TResult>(ILanguageServerMessage message) => _rpc.InvokeWithParameterObjectAsync<TResult>(message.Method, message.Parameters);

    public override StopWaiting Stop()
    {
        _process.Kill();
        // The returned task completes once the killed process has actually exited.
        return new(_process.WaitForExitAsync());
    }
}
