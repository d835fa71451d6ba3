// Stand-in for the CMS's side of the plugin API: the builder that keeps what a plugin registers,
// and the context its handlers run with.
using System.Globalization;

namespace MatCMS.Plugin;

public sealed class PluginBuilder : IPluginBuilder
{
    public Dictionary<string, IReadOnlyDictionary<string, string>> Texts { get; } = [];
    public PluginSettings Settings { get; } = new();
    public AdminBuilder Admin { get; } = new();
    public List<(BlockSpec Spec, PluginHandler Handler)> Blocks { get; } = [];
    public List<(string Pattern, PluginHandler Handler, PublicRouteOptions Options)> Routes { get; } = [];

    public void Strings(string lang, IReadOnlyDictionary<string, string> texts) => Texts[lang] = texts;
    public void Block(BlockSpec spec, PluginHandler handler) => Blocks.Add((spec, handler));
    public void Route(string pattern, PluginHandler handler, PublicRouteOptions options) => Routes.Add((pattern, handler, options));
}

public sealed class AdminBuilder
{
    public List<AdminSection> Sections { get; } = [];

    public AdminSection Section(string label, string icon, AdminGroup group, int order)
    {
        var s = new AdminSection(label, icon, group, order);
        Sections.Add(s);
        return s;
    }
}

public sealed record AdminSection(string Label, string Icon, AdminGroup Group, int Order)
{
    public List<(string Slug, string Label, PluginHandler Handler)> Pages { get; } = [];

    public AdminSection Page(string slug, string label, PluginHandler handler)
    {
        Pages.Add((slug, label, handler));
        return this;
    }
}

public sealed class PluginContext(PluginBuilder host, string locale, PluginRequest request, BlockValues? block = null,
    bool preview = false) : IPluginContext
{
    public string Locale => locale;
    public PluginSettings Settings => host.Settings;
    public PluginRequest Request => request;
    public BlockValues? Block => block;
    public bool IsEditorPreview => preview;

    /// <summary>The text registered for the locale's language, formatted with the arguments; else the key.</summary>
    public string T(string key, params object?[] args)
        => host.Texts.TryGetValue(locale.Split('-')[0], out var texts) && texts.TryGetValue(key, out var text)
            ? string.Format(CultureInfo.InvariantCulture, text, args) : key;

    public void Log(string message) => Console.WriteLine(message);
}
