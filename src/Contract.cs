/*
 * Declares the gateway's contract records, a message shape made of a method name and a parameter
 * object, and command-line parsing that finds the language server's command.
 */
namespace LanguageServerGateway.Contract
{
    public interface ILanguageServerGateway;

    public record ChannelLocation(string Path);

    public record ChannelProperty(ChannelLocation Location, string Name);

    public record CompletionItem(string Label);

    public record Diagnostic(uint Line, uint Character, string Message);
}

namespace LanguageServerProxy.Messages
{
    public interface ILanguageServerMessage
    {
        string Method { get; }

        object Parameters { get; }
    }

    public record LanguageServerMessage(string Method, object Parameters) : ILanguageServerMessage;
}

namespace LanguageServerProxy.Root
{
    public record CommandLineArguments(string[] Args)
    {
        /// <summary>
        /// Keeps everything after the first "--language-server". A null Args falls back to the
        /// process's own command line, and a missing flag gives an empty array; for example,
        /// ["a","--language-server","b","c"] gives ["b","c"].
        /// </summary>
        public string[] LanguageServer => (Args ?? Environment.GetCommandLineArgs()).SkipWhile(a => a != "--language-server").Skip(1).ToArray();
    }
}
