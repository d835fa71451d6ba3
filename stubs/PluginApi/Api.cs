// Stand-in for the CMS's plugin API: the types a plugin sees, with only the members this plugin calls.
using System.Collections.Concurrent;
using System.Globalization;

namespace MatCMS.Plugin;

public interface IPlugin
{
    void Configure(IPluginBuilder b);
}

/// <summary>A block, admin page or route handler.</summary>
public delegate Task<PluginResult> PluginHandler(IPluginContext ctx, CancellationToken ct);

/// <summary>What a plugin registers with the host in Configure.</summary>
public interface IPluginBuilder
{
    PluginSettings Settings { get; }
    AdminBuilder Admin { get; }
    void Strings(string lang, IReadOnlyDictionary<string, string> texts);
    void Block(BlockSpec spec, PluginHandler handler);
    void Route(string pattern, PluginHandler handler, PublicRouteOptions options);
}

/// <summary>What a handler gets for one request.</summary>
public interface IPluginContext
{
    string Locale { get; }
    PluginSettings Settings { get; }
    PluginRequest Request { get; }
    /// <summary>The block's field values; null outside a block.</summary>
    BlockValues? Block { get; }
    bool IsEditorPreview { get; }
    string T(string key, params object?[] args);
    void Log(string message);
}

public sealed record BlockSpec(string Type, string Name, string Description)
{
    public string Category { get; init; } = "";
    public string IconSvg { get; init; } = "";
    public IReadOnlyList<BlockField> Fields { get; init; } = [];
}

public sealed record BlockField(string Id, string Label, FieldKind Kind)
{
    public string? Default { get; init; }
    public IReadOnlyList<FieldOption> Options { get; init; } = [];
    public string? ShowWhenField { get; init; }
    public string? ShowWhenValue { get; init; }
    public string? Help { get; init; }
}

public sealed record FieldOption(string Value, string Label);

public enum FieldKind { Text, Textarea, Choice, Url }

public enum AdminGroup { Plugins }

[Flags]
public enum PluginMethod { Get = 1 }

public sealed class PublicRouteOptions
{
    public PluginMethod Methods { get; init; } = PluginMethod.Get;
}

public sealed record Setting(string Key, string Label, string Default, string? Help)
{
    public IReadOnlyList<FieldOption> Options { get; init; } = [];
    public int? Min { get; init; }
    public int? Max { get; init; }
}

/// <summary>The plugin's settings: declared in Configure, saved by the host, read by the handlers.</summary>
public sealed class PluginSettings
{
    public List<Setting> Declared { get; } = [];
    public ConcurrentDictionary<string, string> Values { get; } = new();

    public void Choice(string key, string label, string def, IReadOnlyList<FieldOption> options, string? help = null)
        => Declared.Add(new(key, label, def, help) { Options = options });
    public void Text(string key, string label, string def, string? help = null) => Declared.Add(new(key, label, def, help));
    public void Number(string key, string label, int def, int min, int max, string? help = null)
        => Declared.Add(new(key, label, def.ToString(CultureInfo.InvariantCulture), help) { Min = min, Max = max });

    /// <summary>The saved value, else the declared default.</summary>
    public string? Get(string key) => Values.TryGetValue(key, out var v) ? v : Declared.FirstOrDefault(s => s.Key == key)?.Default;
}

public sealed class PluginRequest(IReadOnlyDictionary<string, string?> route, IReadOnlyDictionary<string, string?> query)
{
    /// <summary>A route value.</summary>
    public string? R(string name) => route.GetValueOrDefault(name);
    /// <summary>A query value.</summary>
    public string? Q(string name) => query.GetValueOrDefault(name);
}

public sealed class BlockValues(BlockSpec spec, IReadOnlyDictionary<string, string?> values)
{
    /// <summary>The field's value, else its Default.</summary>
    public string? Get(string field) => values.GetValueOrDefault(field) ?? spec.Fields.FirstOrDefault(f => f.Id == field)?.Default;
}
