using System.Collections.Generic;

/// <summary>Die Texte des Plugins (Admin und Website).</summary>
public static class SeText
{
    /// <summary>
    /// German texts, looked up by key with the default string comparer, which is ordinal and
    /// case-sensitive, so a key must be spelled exactly. Keys are grouped by prefix: se.set.* for
    /// settings, se.f.* and se.o.* for block fields and their choices, se.fact.* for detail facts,
    /// se.err.* for error messages and se.status.* for status texts. Entries containing {0} are
    /// composite format strings, so formatting se.count.plugins with 12 gives "12 Plugins". The {0}
    /// forms are plural only. The keys ending in 1, such as se.count.plugins1, hold the whole
    /// singular text with no placeholder. Because the initializer uses the indexer, a repeated key
    /// overwrites the earlier entry instead of throwing.
    /// </summary>
    public static readonly Dictionary<string, string> De = new()
    {
        ["se.nav"] = "Store-Einblick",
        ["se.tab.status"] = "Status",

        ["se.set.url"] = "Adresse des Stores",
        ["se.set.urlHelp"] = "Die MatCMS-Cloud, deren Store gezeigt wird, z. B. https://cloud2.example – oder https://matcms.de für den MatCMS Store (bleibt das Feld bei dieser Quelle leer oder unverändert, wird matcms.de gelesen). Gelesen wird der öffentliche Katalog – ohne Schlüssel.",
        ["se.set.source"] = "Quelle",
        ["se.set.sourceHelp"] = "Der Store einer MatCMS-Cloud oder der offizielle MatCMS Store (dann als Adresse https://matcms.de).",
        ["se.o.srcCloud"] = "Store einer Cloud",
        ["se.o.srcMatcms"] = "MatCMS Store (matcms.de)",
        ["se.set.cache"] = "Zwischenspeichern (Minuten)",
        ["se.set.cacheHelp"] = "So lange zeigt die Website den zuletzt geholten Katalog, bevor sie neu fragt.",

        ["se.block.name"] = "Store-Einblick",
        ["se.block.desc"] = "Zeigt die Plugins, Templates und Komponenten aus dem Store einer MatCMS-Cloud.",
        ["se.f.heading"] = "Überschrift",
        ["se.f.intro"] = "Einleitung",
        ["se.f.show"] = "Was zeigen",
        ["se.f.kind"] = "Art der Plugins",
        ["se.f.limit"] = "Höchstens",
        ["se.f.limitHelp"] = "Leer = alle.",
        ["se.f.columns"] = "Spalten",
        ["se.f.counts"] = "Anzahl zeigen",
        ["se.f.moreText"] = "Text des Knopfs darunter",
        ["se.f.moreUrl"] = "Ziel des Knopfs",
        ["se.o.plugins"] = "Plugins",
        ["se.o.templates"] = "Templates",
        ["se.o.components"] = "Komponenten",
        ["se.o.all"] = "Alles",
        ["se.o.kindAll"] = "Alle",
        ["se.o.kindScript"] = "Skript",
        ["se.o.kindNative"] = "Native",
        ["se.o.yes"] = "Ja",
        ["se.o.no"] = "Nein",
        ["se.count.plugins"] = "{0} Plugins",
        ["se.count.templates"] = "{0} Templates",
        ["se.count.components"] = "{0} Komponenten",
        ["se.count.plugins1"] = "1 Plugin",
        ["se.count.templates1"] = "1 Template",
        ["se.count.components1"] = "1 Komponente",
        ["se.pictures1"] = "1 Bild",

        ["se.version"] = "Version {0}",
        ["se.none"] = "Keine Einträge.",
        ["se.by"] = "von",
        ["se.pictures"] = "{0} Bilder",
        ["se.tabAll"] = "Alle",
        ["se.search"] = "Im Store suchen …",
        ["se.nothing"] = "Nichts gefunden.",
        ["se.details"] = "Details",
        ["se.close"] = "Schließen",
        ["se.prev"] = "Vorige Bilder",
        ["se.next"] = "Weitere Bilder",
        ["se.fact.version"] = "Version",
        ["se.fact.updated"] = "Aktualisiert",
        ["se.fact.kind"] = "Art",
        ["se.fact.api"] = "Plugin-API {0}",
        ["se.fact.publisher"] = "Herausgeber",
        ["se.fact.pictures"] = "Bilder",
        ["se.install"] = "So kommt es auf Ihre Website: im Admin unter Plugins → „Weiter durchsuchen …“ → „Installieren“.",
        ["se.installNative"] = "Ein natives Plugin läuft nur, wo „Native Plugins erlauben“ eingeschaltet ist.",
        ["se.installNativeSigned"] = "Native Plugins aus dem MatCMS Store sind signiert und laufen ohne „Native Plugins erlauben“.",
        ["se.unavailable"] = "Der Store ist gerade nicht erreichbar.",

        ["se.err.url"] = "Keine gültige Adresse des Stores eingestellt (Einstellungen).",
        ["se.err.fetch"] = "Der Store-Katalog konnte nicht geladen werden.",

        ["se.status.sub"] = "Woher der Block seine Einträge holt.",
        ["se.status.ok"] = "Katalog geladen von {0}.",
        ["se.status.refresh"] = "Neu laden",
        ["se.status.natives"] = "davon {0} Native",
        ["se.status.how"] = "Den Block „Store-Einblick“ auf eine Seite setzen. Er liest den öffentlichen Katalog des Stores ({0}) und hält ihn für die eingestellte Zeit im Speicher.",
    };

    /// <summary>
    /// English texts under the same keys as De, so one lookup by key serves either language. The
    /// entries appear in a different order, which makes no difference to dictionary lookup. A key
    /// added to one dictionary needs a matching entry here as well, or this language has no entry
    /// for it. Placeholders keep the same {0} as the German text, so one format call with the same
    /// argument fits both. For example, formatting se.status.natives with 3 gives "3 of them
    /// native" here and "davon 3 Native" in German.
    /// </summary>
    public static readonly Dictionary<string, string> En = new()
    {
        ["se.nav"] = "Store showcase",
        ["se.tab.status"] = "Status",
        ["se.set.source"] = "Source",
        ["se.set.sourceHelp"] = "The store of a MatCMS cloud or the official MatCMS Store (then the address is https://matcms.de).",
        ["se.o.srcCloud"] = "A cloud's store",
        ["se.o.srcMatcms"] = "MatCMS Store (matcms.de)",
        ["se.set.url"] = "Store address",
        ["se.set.urlHelp"] = "The MatCMS cloud whose store is shown, e.g. https://cloud2.example – or https://matcms.de for the MatCMS Store (with that source an empty or unchanged field reads matcms.de). The public catalogue is read – no key needed.",
        ["se.set.cache"] = "Keep for (minutes)",
        ["se.set.cacheHelp"] = "How long the site shows the catalogue it fetched last before it asks again.",
        ["se.block.name"] = "Store showcase",
        ["se.block.desc"] = "Shows the plugins, templates and components of a MatCMS cloud's store.",
        ["se.f.heading"] = "Heading",
        ["se.f.intro"] = "Introduction",
        ["se.f.show"] = "What to show",
        ["se.f.kind"] = "Kind of plugins",
        ["se.f.limit"] = "At most",
        ["se.f.limitHelp"] = "Empty = all.",
        ["se.f.columns"] = "Columns",
        ["se.f.counts"] = "Show counts",
        ["se.f.moreText"] = "Text of the button below",
        ["se.f.moreUrl"] = "Button link",
        ["se.o.plugins"] = "Plugins",
        ["se.o.templates"] = "Templates",
        ["se.o.components"] = "Components",
        ["se.o.all"] = "Everything",
        ["se.o.kindAll"] = "All",
        ["se.o.kindScript"] = "Script",
        ["se.o.kindNative"] = "Native",
        ["se.o.yes"] = "Yes",
        ["se.o.no"] = "No",
        ["se.count.plugins"] = "{0} plugins",
        ["se.count.templates"] = "{0} templates",
        ["se.count.components"] = "{0} components",
        ["se.count.plugins1"] = "1 plugin",
        ["se.count.templates1"] = "1 template",
        ["se.count.components1"] = "1 component",
        ["se.pictures1"] = "1 picture",

        ["se.version"] = "Version {0}",
        ["se.none"] = "No entries.",
        ["se.by"] = "by",
        ["se.pictures"] = "{0} pictures",
        ["se.tabAll"] = "All",
        ["se.search"] = "Search the store …",
        ["se.nothing"] = "Nothing found.",
        ["se.details"] = "Details",
        ["se.close"] = "Close",
        ["se.prev"] = "Previous pictures",
        ["se.next"] = "More pictures",
        ["se.fact.version"] = "Version",
        ["se.fact.updated"] = "Updated",
        ["se.fact.kind"] = "Kind",
        ["se.fact.api"] = "plugin API {0}",
        ["se.fact.publisher"] = "Publisher",
        ["se.fact.pictures"] = "Pictures",
        ["se.install"] = "To put it on your website: in the admin, Plugins → “Browse further …” → “Install”.",
        ["se.installNative"] = "A native plugin only runs where “Allow native plugins” is switched on.",
        ["se.installNativeSigned"] = "Native plugins from the MatCMS Store are signed and run without “Allow native plugins”.",
        ["se.unavailable"] = "The store cannot be reached at the moment.",

        ["se.err.url"] = "No valid store address set (settings).",
        ["se.err.fetch"] = "The store catalogue could not be loaded.",

        ["se.status.sub"] = "Where the block gets its entries.",
        ["se.status.ok"] = "Catalogue loaded from {0}.",
        ["se.status.refresh"] = "Reload",
        ["se.status.natives"] = "{0} of them native",
        ["se.status.how"] = "Put the block “Store showcase” on a page. It reads the store's public catalogue ({0}) and keeps it in memory for the time set.",
    };
}
