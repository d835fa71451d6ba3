using MatCMS.Plugin;
using Xunit;
using static StoreEinblick.Tests.Harness;

namespace StoreEinblick.Tests;

/// <summary>One test for each job of the plugin, through the plugin as the host joins it.</summary>
public class JobTests
{
    [Fact]
    public void Load_registers_texts_settings_block_admin_page_and_route()
    {
        var b = new PluginBuilder();
        new StoreEinblickPlugin().Configure(b);
        Assert.Equal(["de", "en"], b.Texts.Keys);
        Assert.Equal(["source:cloud", "storeUrl:https://cloud.example", "cacheMinutes:30"],
            b.Settings.Declared.Select(s => s.Key + ":" + s.Default));
        Assert.Equal(["cloud", "matcms"], b.Settings.Declared[0].Options.Select(o => o.Value));
        Assert.Equal((1, 1440), (b.Settings.Declared[2].Min, b.Settings.Declared[2].Max));
        var spec = Assert.Single(b.Blocks).Spec;
        Assert.Equal(("store_einblick", "Store showcase", "design"), (spec.Type, b.Texts["en"][spec.Name], spec.Category));
        Assert.Contains("<path", spec.IconSvg);
        Assert.Equal(9, spec.Fields.Count);
        Assert.Equal(("se.nav", "status"), (b.Admin.Sections[0].Label, b.Admin.Sections[0].Pages[0].Slug));
        Assert.Equal(("/store-einblick/bild/{key}/{id}", PluginMethod.Get), (b.Routes[0].Pattern, b.Routes[0].Options.Methods));
    }

    [Fact]
    public async Task Settings_choose_the_address_and_the_source_path()
    {
        await using var store = await Store();
        var b = Load(store.Url() + "/pasted/path", "matcms");
        var status = (await Status(b)).Html!;
        Assert.Contains("Catalogue loaded from " + store.Url() + ".", status);
        Assert.Contains("(/store/api/catalog)", status);
        b.Settings.Values["storeUrl"] = "ftp://127.0.0.1";
        Assert.Contains("No valid store address set (settings).", (await Status(b)).Html);
    }

    [Fact]
    public async Task Plugins_show_as_cards_with_a_detail_layer()
    {
        await using var store = await Store();
        var html = await Page(Load(store.Url()));
        Assert.Contains("<p class=\"se-counts\">7 Plugins</p>", html);
        Assert.Equal(7, Count(html, "se-card se-plugin"));
        Assert.Contains("<span class=\"se-ph\" aria-hidden=\"true\">K</span>", html);
        Assert.Contains("<span class=\"se-count\">2 Bilder</span>", html);
        Assert.Contains("<span class=\"se-plus\">+1</span>", html);
        Assert.Contains("von <a href=\"https://formwerk.example/\"", html);
        Assert.Contains("von <strong>Bildhaus</strong>", html);
        Assert.Contains(">Ein Formular, dessen Nachrichten per E-Mail ankommen.</p>", html);
        Assert.Contains(">Titel und Beschreibung je Seite prüfen.</p>", html);
        Assert.Contains("Version 1.4.0", html);
        Assert.Contains("<span>03.11.2026</span>", html);
        Assert.Contains("<p>Jede Nachricht kommt per E-Mail an und bleibt im Admin lesbar.</p>", html);
        Assert.Contains("<span class=\"se-cap\">Die Wochenansicht</span>", html);
        Assert.Equal(2, Count(html, "se-arrow se-next"));
        Assert.Contains("<dd>Native · Plugin-API 2</dd>", html);
        Assert.Contains("Ein natives Plugin läuft nur", html);
        Assert.Contains("se-grid se-cols-3", html);
    }

    [Fact]
    public async Task Templates_show_in_their_own_colours_and_fonts()
    {
        await using var store = await Store();
        var html = await Page(Load(store.Url()), "show=templates");
        Assert.Contains("3 Templates", html);
        Assert.Contains("--ta:#0ea5e9;--tb:#f8fafc;", html);
        Assert.Contains("<span>Playfair Display · Inter</span>", html);
        Assert.Contains("<i style=\"background:#6366f1\"></i>", html);
        // "red" falls back to accentColor, "#fff" to white, the font with a quote to none.
        Assert.Contains("--ta:#16a34a;--tb:#ffffff;", html);
        Assert.DoesNotContain("Comic", html);
    }

    [Fact]
    public async Task Components_show_a_plain_icon_and_the_type()
    {
        await using var store = await Store();
        var html = await Page(Load(store.Url()), "show=components");
        Assert.Contains("2 Komponenten", html);
        Assert.Contains("<i class=\"ti ti-table\"></i>", html);
        Assert.Contains("<i class=\"ti ti-puzzle\"></i>", html);
        Assert.Contains("<code class=\"se-type\">pricing</code>", html);
    }

    [Fact]
    public async Task Everything_shows_groups_tabs_and_a_search()
    {
        await using var store = await Store();
        var html = await Page(Load(store.Url()), "show=all");
        Assert.Contains("<h3 class=\"se-sub\">Templates <span class=\"se-n\">3</span></h3>", html);
        Assert.Contains("data-se-tab=\"\" aria-pressed=\"true\">Alle<span>12</span>", html);
        Assert.Contains("data-se-tab=\"components\"", html);
        Assert.Contains("class=\"se-search\"", html);
        Assert.Contains("Nichts gefunden.", html);
        Assert.Contains("window.seStore", html);
        var few = await Page(Load(store.Url()), "show=components");
        Assert.DoesNotContain("data-se-tab=\"", few);
        Assert.DoesNotContain("class=\"se-search\"", few);
    }

    [Fact]
    public async Task English_visitors_get_english_texts_and_translations()
    {
        await using var store = await Store();
        var en = await Page(Load(store.Url()), locale: "en-GB");
        Assert.Contains("7 plugins", en);
        Assert.Contains("<h3>Contact form</h3>", en);
        Assert.Contains(">A form whose messages arrive by e-mail.</p>", en);
        Assert.Contains("<p>Every message arrives by e-mail and stays readable in the admin.</p>", en);
        Assert.Contains("<span>3 Nov 2026</span>", en);
        Assert.Contains("<h3>Kontaktformular</h3>", await Page(Load(store.Url())));
    }

    [Fact]
    public async Task A_store_that_is_down_gives_a_notice_and_the_editor_the_reason()
    {
        var b = Load("http://127.0.0.1:" + FreePort());
        Assert.Contains("Der Store ist gerade nicht erreichbar.", await Page(b));
        Assert.Contains("Der Store-Katalog konnte nicht geladen werden.", await Page(b, preview: true));
        b.Settings.Values["storeUrl"] = "http://user@127.0.0.1";
        Assert.Contains("Keine gültige Adresse des Stores eingestellt (Einstellungen).", await Page(b, preview: true));
    }

    [Fact]
    public async Task The_picture_route_answers_a_listed_picture_with_its_headers_and_keeps_it()
    {
        var store = await Store();
        var b = Load(store.Url());
        var pic = await Picture(b, "termine", "2");
        Assert.Equal((200, "image/webp"), (pic.Status, pic.ContentType));
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data/pictures/termine/2.webp")), pic.Bytes);
        Assert.Equal("public, max-age=86400", pic.Headers["Cache-Control"]);
        Assert.Equal("nosniff", pic.Headers["X-Content-Type-Options"]);
        Assert.Matches("^\"[0-9A-F]{16}\"$", pic.Headers["ETag"]);
        await store.DisposeAsync();
        Assert.Equal(pic.Bytes, (await Picture(b, "termine", "2")).Bytes);
    }

    [Fact]
    public async Task The_status_page_counts_the_catalogue_or_gives_the_reason()
    {
        await using var store = await Store();
        var html = (await Status(Load(store.Url()))).Html!;
        Assert.Contains("Catalogue loaded from " + store.Url(), html);
        Assert.Contains("<dt>Plugins</dt><dd>7</dd><dd><small>3 of them native</small>", html);
        Assert.Contains("<dt>Templates</dt><dd>3</dd>", html);
        Assert.Contains("<dt>Components</dt><dd>2</dd>", html);
        Assert.Contains("(/api/public/store)", html);
        Assert.Contains("href=\"?refresh=1\"", html);
        var down = (await Status(Load("http://127.0.0.1:" + FreePort()))).Html!;
        Assert.Contains("color:#b91c1c\">The store catalogue could not be loaded.", down);
    }
}
