/*
 * Registers a control, feeds it all of standard input as text, prints the completions at the
 * text's end and the diagnostics one per line, then unregisters and waits for the stop to finish.
 */
#:project ../src/LanguageServerProxy.csproj

var root = new LanguageServerProxy.Root.CompositionRoot(null, null, null);
var controlUId = await root.RegisterControl(new(new("example"), "sheet"), "");
var text = Console.In.ReadToEnd();
await root.TextChanged(controlUId, text);
Console.WriteLine(string.Join('\n', await root.GetCompletion(controlUId, (uint)text.Length)));
Console.WriteLine(string.Join('\n', await root.PullDiagnostic(controlUId)));
await root.UnregisterControl(controlUId);
await root.Stop().Stopped;
