/*
 * Registers the plugin by handing its builder to SeShowcase.Configure.
 */
using MatCMS.Plugin;

namespace StoreEinblick;

public sealed class StoreEinblickPlugin : IPlugin
{
    public void Configure(IPluginBuilder b) => SeShowcase.Configure(b);
}
