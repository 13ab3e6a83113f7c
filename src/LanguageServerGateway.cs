/*
 * Acts as a gateway between editor controls and a language server, which is reached through the
 * proxy. Each control gets a GUID that maps to a document URI and its latest text. Open, change
 * and close events go out as one-way textDocument notifications. Completion and diagnostic queries
 * are sent as requests, and their JSON replies are converted into contract types.
 */
using FunctionalCollections;
using LanguageServerGateway.Contract;
using Newtonsoft.Json.Linq;

namespace LanguageServerProxy;

public class LanguageServerGateway(LanguageServerProxy proxy, Root.CommandLineArguments arguments) : ILanguageServerGateway
{
    private readonly Dictionary<Guid, (string Uri, string Text)> _controls = new();
    /// <summary>
    /// One counter shared by all documents, raised on every open and change, so versions only
    /// increase across the whole gateway.
    /// </summary>
    private int _version;

    public Task<Guid> RegisterControl(ChannelProperty channelProperty, string allInputText) => Open(Guid.NewGuid(), channelProperty, allInputText);

    private async Task<Guid> Open(Guid controlUId, ChannelProperty channelProperty, string allInputText)
    {
        // The GUID at the end keeps URIs distinct even when two controls share the same location
        // and name.
        var uri = $"channel:/{channelProperty.Location.Path}/{channelProperty.Name}/{controlUId}";
        _controls[controlUId] = (uri, allInputText);
        await proxy.Send(Message("didOpen", new { textDocument = new { uri, languageId = arguments.LanguageServer[0], version = ++_version, text = allInputText } }));
        return controlUId;
    }

    public Task TextChanged(Guid controlUId, string allInputText)
    {
        // Keeps the stored URI and replaces the text; the whole text is sent as a single content
        // change.
        var (uri, _) = _controls[controlUId] = (_controls[controlUId].Uri, allInputText);
        return proxy.Send(Message("didChange", new { textDocument = new { uri, version = ++_version }, contentChanges = new[] { new { text = allInputText } } }));
    }

    public async Task<FList<CompletionItem>> GetCompletion(Guid controlUId, uint position)
    {
        var (uri, text) = _controls[controlUId];
        var lines = text[..(int)position].Split('\n');
        var result = await proxy.Ask<JToken>(Message("completion", new { textDocument = new { uri }, position = new { line = lines.Length - 1, character = lines[^1].Length } }));
        // Handles both a bare array reply and an object reply with an items array.
        return new((result as JArray ?? result["items"]).ToObject<CompletionItem[]>());
    }

    public async Task<FList<Diagnostic>> PullDiagnostic(Guid controlUId)
    {
        var result = await proxy.Ask<JToken>(Message("diagnostic", new { textDocument = new { uri = _controls[controlUId].Uri } }));
        return new(result["items"].Select(item => item["range"]["start"].ToObject<Diagnostic>() with { Message = (string)item["message"] }));
    }

    public Task UnregisterControl(Guid controlUId)
    {
        _controls.Remove(controlUId, out var control);
        return proxy.Send(Message("didClose", new { textDocument = new { uri = control.Uri } }));
    }

    /// <summary>
    /// Opens a temporary document, queries it, and closes it again.
    /// </summary>
    public async Task<FList<CompletionItem>> GetCompletion(ChannelLocation channelLocation, string allInputText, uint position)
    {
        var controlUId = await RegisterControl(new(channelLocation, ""), allInputText);
        var completion = await GetCompletion(controlUId, position);
        await UnregisterControl(controlUId);
        return completion;
    }

    public async Task UpdateControl(Guid controlUId, ChannelProperty channelProperty, string allInputText)
    {
        // Closing and reopening under the same GUID rebuilds the URI from the new property.
        await UnregisterControl(controlUId);
        await Open(controlUId, channelProperty, allInputText);
    }

    /// <summary>
    /// The keys are copied first because UnregisterControl removes entries, and the call blocks
    /// until every close has been sent.
    /// </summary>
    public void Reset() => Task.WaitAll(_controls.Keys.ToArray().Select(UnregisterControl));

    private static Messages.LanguageServerMessage Message(string method, object parameters) => new("textDocument/" + method, parameters);
}
