/*
 * Registers how the kernel builds command-line arguments and the singleton language server proxy.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Ninject;
using Ninject.Modules;

namespace LanguageServerProxy.Root
{
    class InjectModule : NinjectModule
    {
        private const int MaxInputBuffer = 8 * 1024 * 1024;

        public InjectModule()
        {
        }

        public override void Load()
        {
            // Args are null when there is no current Avalonia application or its lifetime is not a
            // classic desktop one; this factory runs on each resolution.
            Bind<CommandLineArguments>().ToMethod(_ => new CommandLineArguments(
               (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Args));
            Bind<LanguageServerProxy>().ToSelf().InSingletonScope();
        }
    }
}
