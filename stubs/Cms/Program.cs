// Stand-in for the CMS that loads the plugin: it creates the plugin, hands it the builder and serves what was
// registered: a site page with the block (/), the block editor (/editor), the settings (/admin/settings), the
// admin pages (/admin) and the plugin's routes. Settings given on the command line (--storeUrl=...) seed it.
using System.Net;
using MatCMS.Plugin;

var app = WebApplication.CreateBuilder(args).Build();
var host = new PluginBuilder();
new StoreEinblick.StoreEinblickPlugin().Configure(host);
foreach (var s in host.Settings.Declared)
    if (app.Configuration[s.Key] is { } v) host.Settings.Values[s.Key] = v;
var (spec, render) = host.Blocks[0];

static string E(string? s) => WebUtility.HtmlEncode(s ?? "");
static Dictionary<string, string?> Query(HttpContext h) => h.Request.Query.ToDictionary(q => q.Key, q => (string?)q.Value.ToString());
static IResult Html(string title, string body) => Results.Content(
    $"<!doctype html><html><head><meta charset=\"utf-8\"><title>{E(title)}</title></head><body>{body}</body></html>",
    "text/html; charset=utf-8");

PluginContext Ctx(HttpContext h, BlockValues? block = null, bool preview = false) => new(host,
    h.Request.Query["lang"].FirstOrDefault() ?? "de",
    new(h.Request.RouteValues.ToDictionary(r => r.Key, r => r.Value?.ToString()), Query(h)), block, preview);

// One labelled form field: a select for choices, else a textarea or an input of the given type.
static string Field(PluginContext ctx, string label, string? help, string name, string? value,
    IReadOnlyList<FieldOption> options, string type = "text", string extra = "")
    => $"<p><label>{E(ctx.T(label))}<br>" + (options.Count > 0
        ? $"<select name=\"{E(name)}\">" + string.Concat(options.Select(o =>
            $"<option value=\"{E(o.Value)}\"{(o.Value == value ? " selected" : "")}>{E(ctx.T(o.Label))}</option>")) + "</select>"
        : type == "textarea" ? $"<textarea name=\"{E(name)}\">{E(value)}</textarea>"
        : $"<input type=\"{type}\" name=\"{E(name)}\" value=\"{E(value)}\"{extra}>")
       + "</label>" + (help is null ? "" : $"<br><small>{E(ctx.T(help))}</small>") + "</p>";

IResult Send(HttpContext h, PluginResult r)
{
    foreach (var (k, v) in r.Headers) h.Response.Headers[k] = v;
    return r.Status == 404 ? Results.NotFound()
        : r.Bytes is { } bytes ? Results.Bytes(bytes, r.ContentType)
        : Html(r.Title ?? "", (r.Title is null ? "" : $"<h1>{E(r.Title)}</h1>") + r.Html);
}

app.MapGet("/", async Task<IResult> (HttpContext h) =>
    Send(h, await render(Ctx(h, new BlockValues(spec, Query(h))), h.RequestAborted)));

app.MapGet("/editor", async Task<IResult> (HttpContext h) =>
{
    var block = new BlockValues(spec, Query(h));
    var ctx = Ctx(h, block, true);
    var form = string.Concat(spec.Fields
        .Where(f => f.ShowWhenField is null || block.Get(f.ShowWhenField) == f.ShowWhenValue)
        .Select(f => Field(ctx, f.Label, f.Help, f.Id, block.Get(f.Id), f.Options,
            f.Kind == FieldKind.Textarea ? "textarea" : f.Kind == FieldKind.Url ? "url" : "text")));
    var preview = await render(ctx, h.RequestAborted);
    return Html(ctx.T(spec.Name),
        "<h1><svg width=\"32\" height=\"32\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\">"
        + $"{spec.IconSvg}</svg> {E(ctx.T(spec.Name))}</h1><p>{E(ctx.T(spec.Description))}</p>"
        + $"<form><input type=\"hidden\" name=\"lang\" value=\"{E(ctx.Locale)}\">{form}<button>Preview</button></form><hr>"
        + preview.Html);
});

app.MapGet("/admin/settings", (HttpContext h) =>
{
    var ctx = Ctx(h);
    return Html("Settings", "<h1>Settings</h1><form method=\"post\">" + string.Concat(host.Settings.Declared.Select(s =>
        Field(ctx, s.Label, s.Help, s.Key, host.Settings.Get(s.Key), s.Options, s.Min is null ? "text" : "number",
            s.Min is null ? "" : $" min=\"{s.Min}\" max=\"{s.Max}\""))) + "<button>Save</button></form>");
});

app.MapPost("/admin/settings", async Task<IResult> (HttpContext h) =>
{
    foreach (var (k, v) in await h.Request.ReadFormAsync()) host.Settings.Values[k] = v.ToString();
    return Results.Redirect(h.Request.Path + h.Request.QueryString);
});

app.MapGet("/admin", (HttpContext h) =>
{
    var ctx = Ctx(h);
    return Html("Admin", "<h1>Admin</h1><ul><li><a href=\"/admin/settings\">Settings</a></li>"
        + string.Concat(host.Admin.Sections.Select(s => $"<li>{E(ctx.T(s.Label))}<ul>" + string.Concat(s.Pages.Select(p =>
            $"<li><a href=\"/admin/{E(s.Label)}/{E(p.Slug)}\">{E(ctx.T(p.Label))}</a></li>")) + "</ul></li>")) + "</ul>");
});

app.MapGet("/admin/{section}/{page}", async (HttpContext h, string section, string page) =>
    host.Admin.Sections.Where(s => s.Label == section).SelectMany(s => s.Pages).FirstOrDefault(p => p.Slug == page).Handler
        is { } handler ? Send(h, await handler(Ctx(h), h.RequestAborted)) : Results.NotFound());

foreach (var (pattern, handler, options) in host.Routes)
    app.MapMethods(pattern, [options.Methods.ToString().ToUpperInvariant()],
        async Task<IResult> (HttpContext h) => Send(h, await handler(Ctx(h), h.RequestAborted)));

app.Run();
