using Xunit;
using static StoreEinblick.Tests.Harness;

namespace StoreEinblick.Tests;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void The_address_rules_keep_the_origin_or_refuse_it()
    {
        string? Base(string url, string source = "cloud") => SeShowcase.BaseUrl(Ctx(Load(url, source)));
        Assert.Equal("https://store.example", Base(" https://store.example/pasted/path/ "));
        Assert.Equal("http://127.0.0.1:5081", Base("http://127.0.0.1:5081"));
        Assert.Equal("https://cms-core.example", Base("", "matcms"));
        Assert.Equal("https://cms-core.example", Base("https://cloud.example/", "matcms"));
        Assert.Equal("https://other.example", Base("https://other.example", "matcms"));
        Assert.Null(Base(""));
        Assert.Null(Base("ftp://store.example"));
        Assert.Null(Base("https://store.example/?key=1"));
        Assert.Null(Base("https://user:pw@store.example"));
        Assert.Null(Base("store.example"));
        Assert.Equal("cloud", SeShowcase.Source(Ctx(Load("", "other"))));
    }

    [Fact]
    public void Hex_Font_SafeUrl_Sniff_and_Initials_let_only_plain_values_through()
    {
        Assert.Equal("#a1b2c3", SeShowcase.Hex("#A1B2C3"));
        Assert.All(new[] { "#abc", "#a1b2cg", "a1b2c3d", "red", "" }, v => Assert.Null(SeShowcase.Hex(v)));
        Assert.Equal("Playfair Display", SeShowcase.Font(" Playfair Display "));
        Assert.All(new[] { "Comic'; x", "Font\"", "Zwölf", new string('a', 41), "" }, v => Assert.Equal("", SeShowcase.Font(v)));
        Assert.Equal("https://a.example/x", SeShowcase.SafeUrl("https://a.example/x"));
        Assert.Equal("http://a.example/", SeShowcase.SafeUrl("http://a.example"));
        Assert.All(new[] { "javascript:alert(1)", "data:text/html,x", "//a.example", "a.example", "" },
            v => Assert.Equal("", SeShowcase.SafeUrl(v)));
        Assert.Equal("image/png", SeShowcase.Sniff([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0]));
        Assert.Equal("image/jpeg", SeShowcase.Sniff([0xFF, 0xD8, 0xFF, 0xE0]));
        Assert.Equal("image/webp", SeShowcase.Sniff("RIFF\0\0\0\0WEBPVP8 "u8.ToArray()));
        Assert.Null(SeShowcase.Sniff("GIF89a\0\0\0\0"u8.ToArray()));
        Assert.Null(SeShowcase.Sniff([0x89, 0x50, 0x4E, 0x47]));
        Assert.Null(SeShowcase.Sniff("RIFF\0\0\0\0WAVEfmt "u8.ToArray()));
        Assert.Equal("GP", SeShowcase.Initials("Galerie Pro Max"));
        Assert.Equal("BZ", SeShowcase.Initials("besucher zähler"));
        Assert.Equal("SA", SeShowcase.Initials("Shop-Anbindung"));
        Assert.Equal("N", SeShowcase.Initials("Newsletter"));
        Assert.Equal("?", SeShowcase.Initials("(( ))"));
    }

    [Fact]
    public async Task Component_icons_reduce_to_a_plain_icon_name_else_the_puzzle()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        var icons = new[] { "ti ti-star", "ti-bell", "calendar", "Ti-Star", "ti ti-x\" onload=\"x", new string('a', 41), "" };
        File.WriteAllText(Path.Combine(data, "catalog.json"), System.Text.Json.JsonSerializer.Serialize(
            new { components = icons.Select(i => new { name = "C", icon = i }) }));
        await using var store = await Store(data);
        var html = await Page(Load(store.Url()), "show=components");
        var shown = System.Text.RegularExpressions.Regex.Matches(html, "<i class=\"ti ti-([^\"]*)\"></i>").Select(m => m.Groups[1].Value);
        Assert.Equal(["star", "bell", "calendar", "puzzle", "puzzle", "puzzle", "puzzle"], shown);
    }

    [Fact]
    public async Task The_button_links_only_to_a_site_path_or_https()
    {
        await using var store = await Store();
        var b = Load(store.Url());
        async Task<bool> Shown(string fields) => (await Page(b, fields)).Contains("<p class=\"se-more\"><a class=\"btn\"");
        Assert.True(await Shown("moreText=Mehr&moreUrl=/kontakt"));
        Assert.True(await Shown("moreText=Mehr&moreUrl=HTTPS://shop.example"));
        Assert.False(await Shown("moreText=Mehr&moreUrl=//evil.example"));
        Assert.False(await Shown("moreText=Mehr&moreUrl=http://shop.example"));
        Assert.False(await Shown("moreText=Mehr&moreUrl=javascript:alert(1)"));
        Assert.False(await Shown("moreUrl=/kontakt"));
    }

    [Fact]
    public async Task Kind_limit_columns_and_counts_shape_the_cards()
    {
        await using var store = await Store();
        var b = Load(store.Url());
        var native = await Page(b, "kind=native");
        Assert.Equal(3, Count(native, "se-card se-plugin"));
        Assert.Contains("<p class=\"se-counts\">3 Plugins</p>", native);
        Assert.Equal(4, Count(await Page(b, "kind=script"), "se-card se-plugin"));
        Assert.Equal(7, Count(await Page(b, "show=all&kind=native"), "se-card se-plugin"));
        var two = await Page(b, "limit=2");
        Assert.Equal(2, Count(two, "se-card se-plugin"));
        Assert.Contains("7 Plugins", two);
        Assert.Equal(7, Count(await Page(b, "limit=0"), "se-card se-plugin"));
        Assert.Equal(7, Count(await Page(b, "limit=abc"), "se-card se-plugin"));
        Assert.Contains("se-grid se-cols-4", await Page(b, "columns=4"));
        Assert.Contains("se-grid se-cols-3", await Page(b, "columns=5"));
        var quiet = await Page(b, "counts=no&show=all");
        Assert.DoesNotContain("class=\"se-counts\"", quiet);
        Assert.DoesNotContain("class=\"se-n\"", quiet);
    }

    [Fact]
    public async Task The_catalogue_is_cached_backs_off_after_a_failure_and_stays_when_the_store_fails()
    {
        var port = FreePort();
        var b = Load("http://127.0.0.1:" + port);
        Assert.Contains("nicht erreichbar", await Page(b));
        // Within a minute of the failure the page does not ask again, even once the store is up; Reload does.
        var data = CopyOfData();
        var store = await Store(data, port);
        Assert.Contains("nicht erreichbar", await Page(b));
        Assert.Contains("<dt>Plugins</dt><dd>7</dd>", (await Status(b, "refresh=1")).Html);
        // Within the cache minutes a changed catalogue shows only after Reload.
        File.WriteAllText(Path.Combine(data, "catalog.json"), """{"plugins":[{"key":"neu","name":"Neu"}]}""");
        Assert.Contains("7 Plugins", await Page(b));
        Assert.Contains("<dt>Plugins</dt><dd>1</dd>", (await Status(b, "refresh=1")).Html);
        Assert.Contains("1 Plugin</p>", await Page(b));
        // The store failing leaves the cached catalogue on show.
        await store.DisposeAsync();
        Assert.Contains("<dt>Plugins</dt><dd>1</dd>", (await Status(b, "refresh=1")).Html);
        Assert.Contains("<h3>Neu</h3>", await Page(b));
    }

    [Fact]
    public async Task The_picture_route_is_404_for_anything_but_a_listed_picture()
    {
        var store = await Store();
        var b = Load(store.Url());
        foreach (var (key, id) in new[] { ("shop", "7"), ("kontaktformular", "1"), ("unbekannt", "1"), ("shop", "x"),
                     ("shop", "-1"), ("shop", "0"), ("shop", "6") })
            Assert.Equal(404, (await Picture(b, key, id)).Status);
        Assert.Equal("image/webp", (await Picture(Load(store.Url(), "matcms"), "newsletter", "3")).ContentType);
        await store.DisposeAsync();
        Assert.Equal(404, (await Picture(b, "shop", "5")).Status);
    }
}
