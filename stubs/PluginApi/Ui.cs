// Stand-in for the CMS's handler results and admin UI kit: plain, encoded HTML a host page can show.
using System.Net;

namespace MatCMS.Plugin;

public sealed class PluginResult
{
    public int Status { get; private init; } = 200;
    public string? Html { get; private init; }
    public string? Title { get; private init; }
    public byte[]? Bytes { get; private init; }
    public string? ContentType { get; private init; }
    public Dictionary<string, string> Headers { get; } = [];

    public static PluginResult Fragment(string html) => new() { Html = html };
    public static PluginResult Page(UiNode page, string title) => new() { Html = page.Html, Title = title };
    public static PluginResult File(byte[] bytes, string type) => new() { Bytes = bytes, ContentType = type };
    public static PluginResult NotFound() => new() { Status = 404 };

    public PluginResult WithHeader(string name, string value)
    {
        Headers[name] = value;
        return this;
    }
}

public sealed record UiNode(string Html);

public enum UiTone { Ok, Danger }

public enum UiButtonKind { Primary }

public static class Ui
{
    static string E(string s) => WebUtility.HtmlEncode(s);
    static string Join(IEnumerable<UiNode?> nodes) => string.Concat(nodes.Select(n => n?.Html));

    public static UiNode Stack(params UiNode?[] items) => new("<div class=\"ui-stack\">" + Join(items) + "</div>");

    public static UiNode PageHead(string sub, string title, params UiNode[] actions)
        => new($"<header><h2>{E(title)}</h2><p>{E(sub)}</p>{Join(actions)}</header>");

    public static UiNode Button(string label, string href, UiButtonKind kind, string icon, bool small)
        => new($"<a class=\"btn btn-{kind.ToString().ToLowerInvariant()}{(small ? " btn-sm" : "")}\" href=\"{E(href)}\">"
               + $"<i class=\"ti {E(icon)}\"></i> {E(label)}</a>");

    public static UiNode Alert(string text, UiTone tone)
        => new($"<p class=\"alert\" role=\"alert\" style=\"color:{(tone == UiTone.Danger ? "#b91c1c" : "#15803d")}\">{E(text)}</p>");

    public static UiNode Stats(params UiNode[] stats) => new("<dl class=\"ui-stats\">" + Join(stats) + "</dl>");

    public static UiNode Stat(string label, string value, string? note = null)
        => new($"<div><dt>{E(label)}</dt><dd>{E(value)}</dd>{(note is null ? "" : $"<dd><small>{E(note)}</small></dd>")}</div>");

    public static UiNode Muted(string text) => new($"<p class=\"muted\">{E(text)}</p>");
}
