/*
 * Renders a site block that lists a remote store catalogue of plugins, templates and components as
 * HTML cards, and serves the pictures on those cards through a public route of its own. Configure
 * registers the strings, three settings, the block, an admin status page and the picture route.
 * The block renderer and the status page call CatalogAsync, and so does the picture route when a
 * picture is not already cached. All callers share one static catalogue cache, one failure table
 * and a one-minute back-off. RenderAsync writes one HTML fragment through the card writers and
 * appends the inline styles and script that drive the tabs, the search and the detail layers.
 * ImageAsync proxies only picture ids that the catalogue lists for the requested plugin, and keeps
 * the fetched bytes in a memory cache with a size cap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using MatCMS.Plugin;

/// <summary>
/// A block that shows a store catalogue of plugins, templates and components on
/// a site: cards with screenshots, a detail layer per plugin, tabs and a search.
///
/// The catalogue comes either from the cloud coordinator or from the core's own
/// store and is cached for a configurable number of minutes. When neither answers,
/// the block shows a short notice instead of the cards.
///
/// Pictures are loaded by the page from a relative, public route of this plugin,
/// which fetches them from the selected source, checks them and keeps them in a
/// bounded memory cache.
/// </summary>
public static class SeShowcase
{
    public const string BlockType = "store_einblick";

    /// <summary>The only relative URL this plugin mints; it must be declared public.</summary>
    public const string ImageRoute = "/store-einblick/bild";

    /// <summary>
    /// Sent as the User-Agent header on both the catalogue request and the picture requests.
    /// </summary>
    const string Agent = "MatCMS-Store-Einblick/1.6";
    /// <summary>Upper bound for one catalogue answer.</summary>
    const int MaxCatalogBytes = 2_000_000;
    /// <summary>
    /// Default value of the storeUrl setting. BaseUrl also treats this value as "not set" when the
    /// source is matcms and replaces it with MatcmsStore.
    /// </summary>
    const string DefaultCloud = "https://cloud.example";
    /// <summary>Default origin of the core's store.</summary>
    const string MatcmsStore = "https://cms-core.example";

    /// <summary>Upper bound for one proxied picture.</summary>
    const int MaxPictureBytes = 3 * 1024 * 1024;
    /// <summary>Memory ceiling for the picture cache, oldest entry out first.</summary>
    const long MaxCachedBytes = 48 * 1024 * 1024;

    /// <summary>
    /// The visitor-facing styles. Scoped to .se-store and .se-detail (the detail
    /// layer is moved to the page body, outside the section) and built on the
    /// theme's custom properties:
    ///   --accent --bg --bg-alt --ink --muted --line --font-head.
    /// </summary>
    const string Css = """
<style>
.se-store [hidden]{display:none!important}
.se-store .se-intro{color:var(--muted,#6b7280);max-width:720px}
.se-store .se-counts{color:var(--muted,#6b7280);font-size:14px;margin:4px 0 18px}
.se-store .se-bar{display:flex;flex-wrap:wrap;align-items:center;justify-content:space-between;gap:12px;margin:14px 0 4px}
.se-store .se-tabs{display:flex;flex-wrap:wrap;gap:8px;min-width:0;max-width:100%}
.se-store .se-tab{display:inline-flex;align-items:center;gap:8px;font:inherit;font-size:14px;font-weight:600;line-height:1;padding:9px 14px;border-radius:999px;border:1px solid var(--line,#e5e7eb);background:var(--bg,#fff);color:var(--ink,#111827);cursor:pointer;transition:background .15s,border-color .15s,color .15s}
.se-store .se-tab:hover{border-color:var(--accent,#2563eb)}
.se-store .se-tab span{font-size:12px;padding:3px 7px;border-radius:999px;background:var(--bg-alt,#f3f4f6);color:var(--muted,#6b7280)}
.se-store .se-tab[aria-pressed=true]{background:var(--accent,#2563eb);border-color:var(--accent,#2563eb);color:#fff}
.se-store .se-tab[aria-pressed=true] span{background:rgba(255,255,255,.22);color:#fff}
.se-store .se-search{font:inherit;font-size:15px;width:min(320px,100%);padding:10px 16px 10px 40px;border:1px solid var(--line,#e5e7eb);border-radius:999px;color:var(--ink,#111827);background:var(--bg,#fff) url("data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' width='16' height='16' fill='none' stroke='%236b7280' stroke-width='2' stroke-linecap='round' viewBox='0 0 24 24'%3E%3Ccircle cx='11' cy='11' r='7'/%3E%3Cpath d='m20 20-3.5-3.5'/%3E%3C/svg%3E") no-repeat 15px 50%}
.se-store .se-search:focus{outline:none;border-color:var(--accent,#2563eb);box-shadow:0 0 0 3px color-mix(in srgb,var(--accent,#2563eb) 18%,transparent)}
.se-store .se-sub{display:flex;align-items:center;gap:10px;margin:36px 0 16px;font-size:22px}
.se-store .se-n{font-size:13px;font-weight:700;line-height:1;padding:5px 10px;border-radius:999px;background:var(--bg-alt,#f3f4f6);color:var(--muted,#6b7280)}
.se-store .se-grid{display:grid;gap:22px}
.se-store .se-cols-2{grid-template-columns:repeat(2,minmax(0,1fr))}
.se-store .se-cols-3{grid-template-columns:repeat(3,minmax(0,1fr))}
.se-store .se-cols-4{grid-template-columns:repeat(4,minmax(0,1fr))}
.se-store .se-card{position:relative;display:flex;flex-direction:column;border:1px solid var(--line,#e5e7eb);border-radius:16px;background:var(--bg,#fff);overflow:hidden;transition:box-shadow .2s ease,border-color .2s ease}
.se-store .se-card:hover{border-color:color-mix(in srgb,var(--accent,#2563eb) 35%,var(--line,#e5e7eb));box-shadow:0 18px 40px -20px rgba(15,23,42,.35)}
.se-store .se-media{position:relative;aspect-ratio:16/10;padding:20px 20px 0;overflow:hidden;background:radial-gradient(120% 90% at 0 0,color-mix(in srgb,var(--accent,#2563eb) 20%,var(--bg,#fff)) 0,transparent 60%),linear-gradient(160deg,color-mix(in srgb,var(--accent,#2563eb) 9%,var(--bg,#fff)),var(--bg-alt,#f3f4f6))}
.se-store .se-cover{position:relative;z-index:1;display:block;height:100%;border-radius:10px 10px 0 0;overflow:hidden;background:#fff;box-shadow:0 12px 32px -10px rgba(15,23,42,.4),0 0 0 1px rgba(15,23,42,.07)}
.se-store .se-cover img{width:100%;height:100%;object-fit:cover;object-position:top center;display:block;transition:transform .4s ease}
.se-store .se-card:hover .se-cover img{transform:scale(1.035)}
.se-store .se-ph{display:flex;height:100%;align-items:center;justify-content:center;padding-bottom:20px;font-family:var(--font-head,inherit);font-size:72px;font-weight:800;line-height:1;color:color-mix(in srgb,var(--accent,#2563eb) 45%,var(--bg,#fff))}
:is(.se-store,.se-detail) .se-badge{display:inline-block;flex:0 0 auto;font-size:12px;font-weight:700;line-height:1;padding:6px 10px;border-radius:999px;white-space:nowrap}
:is(.se-store,.se-detail) .se-script{background:color-mix(in srgb,var(--accent,#2563eb) 13%,var(--bg,#fff));color:var(--accent,#2563eb)}
:is(.se-store,.se-detail) .se-native{background:var(--ink,#111827);color:#fff}
.se-store .se-media .se-badge{position:absolute;z-index:2;top:12px;right:12px;box-shadow:0 4px 12px rgba(15,23,42,.18)}
.se-store .se-media .se-script{background:#fff}
.se-store .se-count{position:absolute;left:10px;bottom:10px;font-size:12px;font-weight:700;line-height:1;padding:6px 10px;border-radius:999px;background:rgba(15,23,42,.78);color:#fff}
.se-store .se-thumbs{display:grid;grid-template-columns:repeat(4,minmax(0,1fr));gap:8px;padding:12px 20px 0}
.se-store .se-thumbs a{position:relative;z-index:1;display:block;aspect-ratio:16/10;border-radius:7px;overflow:hidden;border:1px solid var(--line,#e5e7eb);background:var(--bg-alt,#f3f4f6)}
.se-store .se-thumbs img{width:100%;height:100%;object-fit:cover;object-position:top center;display:block;transition:opacity .15s}
.se-store .se-thumbs a:hover img{opacity:.8}
.se-store .se-plus{position:absolute;inset:0;display:flex;align-items:center;justify-content:center;background:rgba(15,23,42,.62);color:#fff;font-weight:700;font-size:15px}
.se-store .se-body{display:flex;flex-direction:column;gap:6px;flex:1;padding:16px 20px 18px}
.se-store .se-body h3{margin:0;font-size:19px;line-height:1.25}
:is(.se-store,.se-detail) .se-publisher{font-size:13.5px;color:var(--muted,#6b7280)}
:is(.se-store,.se-detail) .se-publisher :is(a,strong){position:relative;z-index:1;color:var(--ink,#111827);font-weight:600;text-decoration:none}
:is(.se-store,.se-detail) .se-publisher a:hover{text-decoration:underline;text-underline-offset:2px}
.se-store .se-desc{margin:2px 0 0;color:var(--muted,#4b5563);font-size:15px;line-height:1.55;display:-webkit-box;-webkit-box-orient:vertical;-webkit-line-clamp:3;overflow:hidden}
.se-store .se-foot{display:flex;flex-wrap:wrap;align-items:center;gap:8px;margin-top:auto;padding-top:12px;font-size:13px;color:var(--muted,#6b7280)}
.se-store .se-chip{padding:4px 9px;border-radius:999px;background:var(--bg-alt,#f3f4f6);font-weight:600;line-height:1.2;color:var(--ink,#374151)}
.se-store .se-open{margin-left:auto;display:inline-flex;align-items:center;gap:5px;padding:0;border:0;background:none;font:inherit;font-size:14px;font-weight:700;color:var(--accent,#2563eb);cursor:pointer}
.se-store .se-open::after{content:"";position:absolute;inset:0}
.se-store .se-open:hover{text-decoration:underline;text-underline-offset:3px}
.se-store .se-open:focus-visible{outline:none}
.se-store .se-card:has(.se-open:focus-visible){outline:2px solid var(--accent,#2563eb);outline-offset:2px}
.se-store .se-tpl{display:flex;flex-direction:column;aspect-ratio:16/10;overflow:hidden;background:var(--tb);border-bottom:1px solid var(--line,#e5e7eb)}
.se-store .se-tpl-head{display:flex;align-items:center;gap:8px;padding:10px 16px;background:var(--thb);box-shadow:0 1px 0 rgba(15,23,42,.08)}
.se-store .se-tpl-head i{width:18px;height:18px;border-radius:5px;background:var(--ta);margin-right:auto}
.se-store .se-tpl-head b{width:26px;height:5px;border-radius:3px;background:var(--tht);opacity:.5}
.se-store .se-tpl-hero{flex:1;display:flex;flex-direction:column;justify-content:center;gap:8px;padding:12px 22px;min-height:0}
.se-store .se-tpl-hero strong{font-family:var(--tf,var(--font-head,inherit));font-size:26px;line-height:1.05;font-weight:800;color:var(--th);letter-spacing:-.01em;white-space:nowrap;overflow:hidden;text-overflow:ellipsis}
.se-store .se-tpl-hero span{display:block;height:6px;width:70%;border-radius:3px;background:var(--tx);opacity:.2}
.se-store .se-tpl-hero span+span{width:48%}
.se-store .se-tpl-hero p{display:flex;gap:8px;margin:4px 0 0}
.se-store .se-tpl-hero em{width:64px;height:20px;border-radius:var(--tr);background:var(--ta)}
.se-store .se-tpl-hero em+em{background:transparent;box-shadow:inset 0 0 0 2px var(--ta)}
.se-store .se-tpl-band{display:grid;grid-template-columns:repeat(3,minmax(0,1fr));gap:10px;padding:12px 22px 14px;background:var(--tl)}
.se-store .se-tpl-band span{height:30px;border-radius:calc(var(--tr) + 3px);background:var(--tb);box-shadow:inset 0 3px 0 var(--ta),0 1px 2px rgba(15,23,42,.08)}
.se-store .se-swatches{gap:0}
.se-store .se-swatches i{width:20px;height:20px;border-radius:50%;border:2px solid var(--bg,#fff);margin-left:-7px;box-shadow:0 0 0 1px rgba(15,23,42,.12)}
.se-store .se-swatches i:first-child{margin-left:0}
.se-store .se-swatches span{margin-left:auto;font-size:12.5px}
.se-store .se-component{flex-direction:row;align-items:flex-start;gap:16px;padding:20px}
.se-store .se-component .se-body{padding:0;gap:5px}
.se-store .se-cicon{flex:0 0 auto;width:52px;height:52px;border-radius:14px;display:flex;align-items:center;justify-content:center;font-size:26px;color:var(--accent,#2563eb);background:color-mix(in srgb,var(--accent,#2563eb) 12%,var(--bg,#fff))}
.se-store .se-type{align-self:flex-start;margin-top:auto;padding:3px 8px;border-radius:6px;background:var(--bg-alt,#f3f4f6);font-family:ui-monospace,SFMono-Regular,Menlo,Consolas,monospace;font-size:12px;color:var(--muted,#6b7280)}
.se-store .se-empty{color:var(--muted,#6b7280)}
.se-store .se-nohit{margin-top:24px}
.se-store .se-more{margin-top:28px}
html.se-lock{overflow:hidden}
.se-detail{position:fixed;inset:0;z-index:990;display:flex;align-items:flex-start;justify-content:center;padding:6vh 20px;overflow-y:auto;overscroll-behavior:contain;background:rgba(15,23,42,.6);-webkit-backdrop-filter:blur(4px);backdrop-filter:blur(4px)}
.se-detail[hidden]{display:none}
.se-detail .se-dbox{position:relative;width:min(1000px,100%);margin:auto 0;padding:30px 32px 32px;border-radius:20px;background:var(--bg,#fff);color:var(--ink,#111827);box-shadow:0 40px 90px -30px rgba(0,0,0,.55)}
.se-detail .se-x{position:sticky;top:14px;z-index:3;float:right;margin:-14px -16px 0 14px;width:40px;height:40px;display:flex;align-items:center;justify-content:center;border:0;border-radius:50%;background:var(--bg-alt,#f3f4f6);color:var(--ink,#111827);font-size:24px;line-height:1;cursor:pointer;box-shadow:0 2px 10px rgba(15,23,42,.12)}
.se-detail .se-x:hover{background:var(--line,#e5e7eb)}
.se-detail .se-dhead{display:flex;align-items:center;gap:16px}
.se-detail .se-dhead>div{flex:1;min-width:0}
.se-detail .se-dhead h3{margin:0 0 2px;font-size:26px;line-height:1.2}
.se-detail .se-mono{flex:0 0 auto;width:56px;height:56px;border-radius:16px;display:flex;align-items:center;justify-content:center;font-family:var(--font-head,inherit);font-size:22px;font-weight:800;line-height:1}
.se-detail .se-strip{position:relative;margin:24px -32px 24px}
.se-detail .se-dpics{display:grid;grid-auto-flow:column;grid-auto-columns:44%;gap:16px;padding:0 32px 10px;overflow-x:auto;scroll-snap-type:x mandatory;scroll-padding:0 32px;overscroll-behavior-x:contain;scrollbar-width:thin}
.se-detail .se-dpics.se-one{grid-auto-columns:100%}
.se-detail .se-dpics.se-two{grid-auto-columns:calc(50% - 8px)}
.se-detail .se-dpics button{display:flex;flex-direction:column;gap:8px;min-width:0;padding:0;border:0;background:none;color:inherit;font:inherit;text-align:left;cursor:zoom-in;scroll-snap-align:start}
.se-detail .se-shot{display:block;aspect-ratio:16/10;border:1px solid var(--line,#e5e7eb);border-radius:12px;overflow:hidden;background:var(--bg-alt,#f3f4f6)}
.se-detail .se-dpics img{display:block;width:100%;height:100%;object-fit:cover;object-position:top center;transition:transform .3s ease}
.se-detail .se-dpics button:hover img{transform:scale(1.025)}
.se-detail .se-cap{font-size:13.5px;line-height:1.4;color:var(--muted,#6b7280)}
.se-detail .se-arrow{position:absolute;top:calc(50% - 34px);z-index:2;width:44px;height:44px;display:flex;align-items:center;justify-content:center;border:0;border-radius:50%;background:var(--bg,#fff);color:var(--ink,#111827);font-size:28px;line-height:1;cursor:pointer;box-shadow:0 4px 16px rgba(15,23,42,.25)}
.se-detail .se-arrow:hover{color:var(--accent,#2563eb)}
.se-detail .se-arrow[hidden]{display:none}
.se-detail .se-prev{left:14px}
.se-detail .se-next{right:14px}
.se-detail .se-dcols{display:grid;grid-template-columns:minmax(0,1.7fr) minmax(0,1fr);gap:30px;align-items:start}
.se-detail .se-dtext p{margin:0 0 12px;font-size:16px;line-height:1.7}
.se-detail .se-facts{margin:0;padding:4px 18px;border:1px solid var(--line,#e5e7eb);border-radius:14px;background:var(--bg-alt,#f6f7f9);font-size:14px}
.se-detail .se-facts div{display:flex;justify-content:space-between;gap:14px;padding:11px 0;border-top:1px solid var(--line,#e5e7eb)}
.se-detail .se-facts div:first-child{border-top:0}
.se-detail .se-facts dt{color:var(--muted,#6b7280)}
.se-detail .se-facts dd{margin:0;font-weight:600;text-align:right}
.se-detail .se-install{margin:22px 0 0;padding:14px 18px;border-radius:12px;font-size:14.5px;line-height:1.55;background:color-mix(in srgb,var(--accent,#2563eb) 8%,var(--bg,#fff));border:1px solid color-mix(in srgb,var(--accent,#2563eb) 22%,var(--bg,#fff))}
@media (max-width:900px){.se-store .se-cols-3,.se-store .se-cols-4{grid-template-columns:repeat(2,minmax(0,1fr))}}
@media (max-width:600px){.se-store .se-grid{grid-template-columns:minmax(0,1fr)}.se-store .se-bar{flex-direction:column;align-items:stretch}.se-store .se-search{width:100%}.se-store .se-tabs{flex-wrap:nowrap;overflow-x:auto;scrollbar-width:none}.se-store .se-tab{flex:0 0 auto}}
@media (hover:none){.se-detail .se-arrow{display:none!important}}
@media (max-width:760px){.se-detail{padding:0}.se-detail .se-dbox{min-height:100%;border-radius:0;padding:22px 18px 28px}.se-detail .se-x{margin:-8px -6px 0 12px}.se-detail .se-dcols{grid-template-columns:minmax(0,1fr)}.se-detail .se-strip{margin:20px -18px}.se-detail .se-dpics{grid-auto-columns:82%;gap:12px;padding:0 18px 8px;scroll-padding:0 18px}.se-detail .se-dpics.se-one{grid-auto-columns:100%}.se-detail .se-dhead{gap:12px}.se-detail .se-dhead h3{font-size:21px}.se-detail .se-mono{width:46px;height:46px;border-radius:13px;font-size:18px}}
</style>
""";

    /// <summary>
    /// The block's few moving parts: opening and closing the detail layers,
    /// stepping the picture strip, handing a picture to the site's lightbox,
    /// the tab pills and the search.
    ///
    /// Opening a layer focuses its close button; Escape closes it unless the
    /// lightbox is open above it. The detail buttons and the filter bar stay
    /// hidden until this script runs, so without JavaScript the whole catalogue
    /// is still there to read.
    /// </summary>
    const string Script = """
<script>
(function(){
if(window.seStore)return;window.seStore=1;
var openP=null,back=null;
function close(){if(!openP)return;openP.hidden=true;document.documentElement.classList.remove('se-lock');openP=null;if(back&&back.focus)back.focus();}
function open(card,btn){var p=card.sePanel||(card.sePanel=card.querySelector('.se-detail'));if(!p)return;p.seCard=card;if(p.parentNode!==document.body)document.body.appendChild(p);
p.hidden=false;document.documentElement.classList.add('se-lock');openP=p;back=btn;var x=p.querySelector('.se-x');if(x)x.focus({preventScroll:true});
var st=p.querySelector('.se-dpics');if(st&&!st.seBound){st.seBound=1;st.addEventListener('scroll',function(){arrows(p);},{passive:true});}arrows(p);}
function arrows(p){var st=p.querySelector('.se-dpics');if(!st)return;var a=p.querySelector('.se-prev'),b=p.querySelector('.se-next');
if(a)a.hidden=st.scrollLeft<=4;if(b)b.hidden=st.scrollLeft+st.clientWidth>=st.scrollWidth-4;}
document.addEventListener('click',function(e){var t=e.target;if(!t||!t.closest)return;
var o=t.closest('[data-se-open]');if(o){e.preventDefault();open(o.closest('.se-card'),o);return;}
if(!openP)return;
if(t===openP||t.closest('[data-se-close]')){close();return;}
var sc=t.closest('[data-se-scroll]');if(sc){var st=openP.querySelector('.se-dpics');if(st)st.scrollBy({left:+sc.getAttribute('data-se-scroll')*st.clientWidth*0.85,behavior:'smooth'});return;}
var b=t.closest('[data-se-pic]');if(b&&openP.seCard){var a=openP.seCard.querySelectorAll('a[data-lightbox]')[+b.getAttribute('data-se-pic')];if(a)a.click();}});
document.addEventListener('keydown',function(e){if(e.key==='Escape'&&openP&&!document.querySelector('.lightbox.open')){e.preventDefault();close();}},true);
function init(){document.querySelectorAll('[data-se-store]').forEach(function(root){
root.querySelectorAll('[data-se-open]').forEach(function(b){b.hidden=false;});
var bar=root.querySelector('.se-bar');if(!bar)return;bar.hidden=false;
var tab='',q='',none=root.querySelector('.se-nohit'),search=bar.querySelector('.se-search');
function apply(){var n=0;root.querySelectorAll('[data-se-group]').forEach(function(g){var k=g.getAttribute('data-se-group'),v=0;
g.querySelectorAll('[data-se-text]').forEach(function(c){var ok=(!tab||tab===k)&&(!q||c.getAttribute('data-se-text').indexOf(q)>=0);c.hidden=!ok;if(ok)v++;});
g.hidden=!v;var c=g.querySelector('.se-n');if(c)c.textContent=v;n+=v;});if(none)none.hidden=n>0;}
bar.querySelectorAll('[data-se-tab]').forEach(function(b){b.addEventListener('click',function(){tab=b.getAttribute('data-se-tab');
bar.querySelectorAll('[data-se-tab]').forEach(function(x){x.setAttribute('aria-pressed',x===b?'true':'false');});apply();});});
if(search)search.addEventListener('input',function(){q=search.value.trim().toLowerCase();apply();});});}
if(document.readyState==='loading')document.addEventListener('DOMContentLoaded',init);else init();
})();
</script>
""";

    /// <summary>
    /// Registers everything the plugin exposes: the string tables, the source, storeUrl and
    /// cacheMinutes settings, the block, the status page and the picture route. CatalogAsync,
    /// BaseUrl and Source read the settings back through ctx.Settings, and RenderAsync reads the
    /// block fields through ctx.Block.
    /// </summary>
    public static void Configure(IPluginBuilder b)
    {
        b.Strings("de", SeText.De);
        b.Strings("en", SeText.En);
        // Source() special-cases only the value "matcms". Any other stored value, including an
        // unknown one, is treated as the cloud source.
        b.Settings.Choice("source", "se.set.source", "cloud",
            new[]
            {
                new FieldOption("cloud", "se.o.srcCloud"),
                new FieldOption("matcms", "se.o.srcMatcms"),
            }, help: "se.set.sourceHelp");
        // BaseUrl trims this value and replaces it with MatcmsStore when the source is matcms and
        // the value is empty or equal to the cloud default. It rejects anything that is not a
        // plain http(s) origin.
        b.Settings.Text("storeUrl", "se.set.url", DefaultCloud, "se.set.urlHelp");
        // The range here is 1 to 1440 with a default of 30. CatalogAsync parses and clamps the
        // value again itself, so a stored out-of-range value still yields 1 to 1440, and an
        // unparsable one yields 30.
        b.Settings.Number("cacheMinutes", "se.set.cache", 30, 1, 1440, "se.set.cacheHelp");

        // RenderAsync reads these fields back and applies its own fallbacks: an empty show becomes
        // plugins, and any columns value other than 2 or 4 becomes 3. These defaults and those
        // fallbacks need to stay in step.
        b.Block(new BlockSpec(BlockType, "se.block.name", "se.block.desc")
        {
            Category = "design",
            IconSvg = "<path d=\"M3 9l1.5-5h15L21 9\"/><path d=\"M4 9v11h16V9\"/>"
                    + "<path d=\"M3 9a3 3 0 0 0 6 0 3 3 0 0 0 6 0 3 3 0 0 0 6 0\"/>",
            Fields =
            [
                new("heading", "se.f.heading", FieldKind.Text),
                new("intro", "se.f.intro", FieldKind.Textarea),
                new("show", "se.f.show", FieldKind.Choice)
                {
                    Default = "plugins",
                    Options =
                    [
                        new("plugins", "se.o.plugins"),
                        new("templates", "se.o.templates"),
                        new("components", "se.o.components"),
                        new("all", "se.o.all"),
                    ],
                },
                new("kind", "se.f.kind", FieldKind.Choice)
                {
                    Default = "",
                    ShowWhenField = "show",
                    ShowWhenValue = "plugins",
                    Options =
                    [
                        new("", "se.o.kindAll"),
                        new("script", "se.o.kindScript"),
                        new("native", "se.o.kindNative"),
                    ],
                },
                new("limit", "se.f.limit", FieldKind.Text) { Help = "se.f.limitHelp" },
                new("columns", "se.f.columns", FieldKind.Choice)
                {
                    Default = "3",
                    Options =
                    [
                        new("2", "2"),
                        new("3", "3"),
                        new("4", "4"),
                    ],
                },
                new("counts", "se.f.counts", FieldKind.Choice)
                {
                    Default = "yes",
                    Options = [new FieldOption("yes", "se.o.yes"), new FieldOption("no", "se.o.no")],
                },
                new("moreText", "se.f.moreText", FieldKind.Text),
                new("moreUrl", "se.f.moreUrl", FieldKind.Url),
            ],
        }, RenderAsync);

        // The status page reports whether the catalogue answers. Its refresh button links to
        // ?refresh=1, which StatusAsync turns into a fresh fetch that bypasses the cache.
        b.Admin.Section("se.nav", "ti-building-store", AdminGroup.Plugins, 100)
            .Page("status", "se.tab.status", StatusAsync);

        // Relative by construction: the page has to fetch it from whatever site
        // it runs on. SeShowcase.ImageRoute must match this route and be public.
        b.Route(ImageRoute + "/{key}/{id}", ImageAsync, new PublicRouteOptions { Methods = PluginMethod.Get });
    }

    // ───────────────────────────────────────────────────────────────────────
    // Shared catalogue source (cloud coordinator or core's community store)
    // ───────────────────────────────────────────────────────────────────────

    static readonly ConcurrentDictionary<string, Cached> Cache = new();
    /// <summary>
    /// The back-off after a failed fetch. For this long, a cache key with nothing cached answers
    /// with the error immediately. A stale answer kept after a failure is reused for the same
    /// interval before the next fetch attempt.
    /// </summary>
    static readonly TimeSpan Retry = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Maps each cache key (origin plus source) to the time of the last failed fetch that had no
    /// stale copy to fall back on. A successful fetch for that key removes the entry.
    /// </summary>
    static readonly ConcurrentDictionary<string, DateTime> Failed = new();
    /// <summary>
    /// Picture entries keyed by origin, source, plugin key and id. Entries have no time-based
    /// expiry; the only code that removes them is the size-ceiling loop in ImageAsync.
    /// </summary>
    static readonly ConcurrentDictionary<string, Pic> Pics = new();

    /// <summary>
    /// At is the time the catalogue was stored. After a failure, At is back-dated so that the entry
    /// expires one Retry interval later.
    /// </summary>
    sealed record Cached(DateTime At, JsonObject Data);
    /// <summary>
    /// ETag is derived from the bytes and already quoted. The eviction loop uses At to remove the
    /// oldest entry first.
    /// </summary>
    sealed record Pic(byte[] Bytes, string Type, string ETag, DateTime At);

    /// <summary>The catalogue, from the cache or fetched (always with <paramref name="fresh"/>); never throws. Data, or null plus a message.</summary>
    public static async Task<(JsonObject? Data, string? Error)> CatalogAsync(
        IPluginContext ctx, bool fresh, CancellationToken ct)
    {
        // When the setting is not a usable origin, BaseUrl returns null and nothing is fetched or
        // cached.
        var url = BaseUrl(ctx);
        if (url is null) return (null, ctx.T("se.err.url"));
        // Parsed with the invariant culture. Examples: "15" gives 15, "1.5" gives one and a half
        // minutes, "0" is clamped to 1, and "abc" falls back to 30.
        var minutes = double.TryParse(ctx.Settings.Get("cacheMinutes"), NumberStyles.Float,
            CultureInfo.InvariantCulture, out var m) ? Math.Clamp(m, 1, 1440) : 30;
        // The source is part of the key because a custom storeUrl can give both sources the same
        // origin, while each source reads a different path under it.
        var cacheKey = url + "|" + Source(ctx);
        // A fresh call always skips both the cache and the back-off and goes to the network.
        // Otherwise, an entry younger than the lifetime is returned as the same shared JsonObject.
        // Callers that change a record must copy it first, as Localized does.
        if (!fresh && Cache.TryGetValue(cacheKey, out var hit) && DateTime.UtcNow - hit.At < TimeSpan.FromMinutes(minutes))
            return (hit.Data, null);
        // Within the back-off window after a failure with nothing cached, answer with the error right away.
        if (!fresh && !Cache.ContainsKey(cacheKey) && Failed.TryGetValue(cacheKey, out var failAt)
            && DateTime.UtcNow - failAt < Retry)
            return (null, ctx.T("se.err.fetch"));
        try
        {
            // A new client is created for each fetch, with a 6-second timeout. A body larger than
            // MaxCatalogBytes makes the buffered read fail, and that failure lands in the catch
            // below like any other error.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(6), MaxResponseContentBufferSize = MaxCatalogBytes };
            http.DefaultRequestHeaders.UserAgent.ParseAdd(Agent);
            // The request URL is the origin from BaseUrl plus the fixed path of the selected
            // source. Nothing from the visitor's request goes into it.
            using var res = await http.GetAsync(url + CatalogPath(ctx), ct);
            // A non-success status is turned into an exception so that status failures and parse
            // failures both take the single path through the catch below.
            if (!res.IsSuccessStatusCode) throw new HttpRequestException("HTTP " + (int)res.StatusCode);
            // An answer that is valid JSON but not an object (an array or a scalar) counts as a
            // failure. Malformed text makes JsonNode.Parse throw, and that is caught the same way.
            var root = JsonNode.Parse(await res.Content.ReadAsStringAsync(ct)) as JsonObject
                       ?? throw new HttpRequestException("keine gültige Antwort");
            // Only a successfully parsed object replaces the cache entry, and only then is the
            // failure mark cleared.
            Cache[cacheKey] = new Cached(DateTime.UtcNow, root);
            Failed.TryRemove(cacheKey, out _);
            return (root, null);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            // The catch filter lets cancellation by the caller's token propagate. A client timeout
            // also surfaces as an OperationCanceledException-derived exception, but ct is not
            // cancelled then, so the timeout is logged and handled here like a network error.
            ctx.Log("Store-Einblick: " + url + " – " + ex.Message);
            // Degrade to the last good answer and try again once the back-off interval has passed.
            if (Cache.TryGetValue(cacheKey, out var stale))
            {
                // Back-dates the stale entry so it has exactly Retry left. With a 30-minute
                // lifetime, At becomes now minus 29 minutes. Non-fresh calls within the next
                // minute reuse the entry, and a later call fetches again.
                Cache[cacheKey] = stale with { At = DateTime.UtcNow - TimeSpan.FromMinutes(minutes) + Retry };
                // The stale data is returned without an error, so visitors still see cards and the
                // status page reports the source as answering.
                return (stale.Data, null);
            }
            // The failure is marked only when there is no stale copy. The back-off check above
            // then answers non-fresh calls with the error for one minute.
            Failed[cacheKey] = DateTime.UtcNow;
            return (null, ctx.T("se.err.fetch"));
        }
    }

    /// <summary>Which source the catalogue comes from: the cloud coordinator (default) or the core's community store.</summary>
    public static string Source(IPluginContext ctx) => ctx.Settings.Get("source") == "matcms" ? "matcms" : "cloud";

    /// <summary>Endpoint path for the selected source (request and status line must agree).</summary>
    static string CatalogPath(IPluginContext ctx) => Source(ctx) == "matcms"
        ? "/store/api/catalog"
        : "/api/public/store";

    /// <summary>Endpoint path for one plugin image at the selected source.</summary>
    static string ImagePath(IPluginContext ctx, string key, int id) => Source(ctx) == "matcms"
        ? "/store/api/plugins/" + Uri.EscapeDataString(key) + "/images/" + N(id)
        : "/api/public/store/plugins/" + Uri.EscapeDataString(key) + "/image/" + N(id);

    /// <summary>
    /// The configured origin, normalised. For the core store an empty value or the
    /// cloud default becomes the core's default origin, so switching the source
    /// needs no second change in the settings. Only absolute http(s) addresses
    /// without query or user info are accepted; anything else is null.
    /// </summary>
    public static string? BaseUrl(IPluginContext ctx)
    {
        // Whitespace and trailing slashes are removed before the comparison below, so a cloud
        // default entered with a trailing slash still matches DefaultCloud.
        var raw = (ctx.Settings.Get("storeUrl") ?? "").Trim().TrimEnd('/');
        // The comparison is case-insensitive, so a stored cloud default switches along with the
        // source without a second settings change.
        if (Source(ctx) == "matcms" && (raw.Length == 0 || string.Equals(raw, DefaultCloud, StringComparison.OrdinalIgnoreCase)))
            raw = MatcmsStore;
        // Rejected inputs are relative text, schemes other than http and https, any query string,
        // and any user name or password. A path or a fragment is accepted here but dropped by the
        // return below.
        if (!Uri.TryCreate(raw, UriKind.Absolute, out var u) || (u.Scheme != Uri.UriSchemeHttps && u.Scheme != Uri.UriSchemeHttp)
            || u.Query.Length > 0 || u.UserInfo.Length > 0) return null;
        // Scheme, host and port is all the origin there is: pasted paths are dropped, never joined.
        return u.GetLeftPart(UriPartial.Authority);
    }

    /// <summary>A record with the translated name, summary and description for the visitor's language applied, when the record carries them; German and an empty locale keep the record as it is.</summary>
    static JsonObject Localized(JsonObject p, string locale)
    {
        // Only the language part of the locale is used, so en-GB and en-US both read
        // translations.en. A null locale is treated as empty.
        var lang = (locale ?? "").Split('-')[0].ToLowerInvariant();
        // The record is returned unchanged for German or an empty language, when there is no
        // translations object, or when that object has no entry for this language.
        if (lang is "" or "de" || p["translations"] is not JsonObject map
            || map[lang] is not JsonObject tr) return p;
        // The copy is needed because the record belongs to the shared catalogue cache. Writing
        // into it directly would change the text for every later visitor, whatever their language.
        var c = (JsonObject)p.DeepClone();
        foreach (var f in new[] { "name", "summary", "description" })
        {
            // Only non-empty translated strings override the originals, so a translation that
            // carries just a name keeps the original summary and description.
            var v = S(tr[f]);
            if (v.Length > 0) c[f] = v;
        }
        return c;
    }

    /// <summary>
    /// Reads a node as a string. Null, numbers, objects and arrays all give "" instead of throwing,
    /// which is why missing or mistyped catalogue fields simply produce empty output.
    /// </summary>
    static string S(JsonNode? n) => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : "";
    // One encoder for every value this block prints: it escapes &, <, >, double and single quotes.
    // Input is escaped at the point of output, never before it is stored.
    static string E(string s) => WebUtility.HtmlEncode(s);
    /// <summary>
    /// Uses invariant digits so that ids in URLs and counts in the markup never pick up the
    /// server's culture.
    /// </summary>
    static string N(int n) => n.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// A count of exactly one uses a separate key with "1" appended, for example se.count.plugins1.
    /// Every other number, including zero, is formatted into the plain key.
    /// </summary>
    static string Count(IPluginContext ctx, string key, int n) => n == 1 ? ctx.T(key + "1") : ctx.T(key, n);

    // ───────────────────────────────────────────────────────────────────────
    // Block (site)
    // ───────────────────────────────────────────────────────────────────────

    public static async Task<PluginResult> RenderAsync(
        IPluginContext ctx, CancellationToken ct)
    {
        // When no block is present, Val returns "" for every field, so each setting falls back to
        // its default below.
        var block = ctx.Block;
        string Val(string id) => block?.Get(id) ?? "";
        // Returns an empty list when this kind is not wanted. A missing field or one that is not
        // an array gives no entries, and entries that are not objects are skipped instead of
        // causing a failure.
        List<JsonObject> Entries(JsonObject source, string name, bool wanted, Func<JsonObject, bool>? keep = null)
            => !wanted ? [] : (source[name] as JsonArray ?? []).OfType<JsonObject>().Where(x => keep == null || keep(x)).ToList();
        // An unknown value passes through unchanged and matches no group below. The page then
        // shows an empty count line followed by the "none" notice.
        var show = Val("show") is { Length: > 0 } s ? s : "plugins";
        var kind = Val("kind");
        // A limit that is not a number, or is zero or negative, means no limit. The limit applies
        // to each kind separately, so a limit of 4 with show all can display up to 12 cards.
        var limit = int.TryParse(Val("limit"), out var l) && l > 0 ? l : int.MaxValue;
        // Only 2 and 4 are honoured, and anything else becomes 3. Because of this restriction, the
        // value is appended to the class attribute unencoded in OpenGroup.
        var cols = Val("columns") is "2" or "4" ? Val("columns") : "3";
        // Any value other than "no", including an empty one, turns the counts on.
        var counts = Val("counts") != "no";

        // Never a fresh fetch. Visitors always go through the cache and the back-off, so a source
        // that is down with nothing cached is not contacted on every page view within the back-off
        // minute.
        var (data, err) = await CatalogAsync(ctx, false, ct);

        // data-se-store marks the root element that the script's init searches for when it wires
        // up the tabs, the search and the detail buttons.
        var sb = new StringBuilder("<section class=\"section se-store\" data-se-store><div class=\"container\">");
        var heading = Val("heading");
        // Text entered in the editor is HTML-encoded at output, the same way as catalogue text.
        if (heading.Length > 0) sb.Append("<h2>").Append(E(heading)).Append("</h2>");
        var intro = Val("intro");
        if (intro.Length > 0) sb.Append("<p class=\"se-intro\">").Append(E(intro)).Append("</p>");

        // The editor preview shows the message from CatalogAsync, and the live site shows a
        // neutral notice. Only the styles are appended, not the script, because the notice has no
        // behaviour.
        if (data is null)
        {
            // In the editor the real reason (no valid URL, the source is down) is shown;
            // on the live site a neutral notice says the showcase is unavailable.
            sb.Append("<p class=\"se-empty\">").Append(E(ctx.IsEditorPreview
                ? err ?? "" : ctx.T("se.unavailable"))).Append("</p>");
            return PluginResult.Fragment(sb.Append("</div></section>").Append(Css).ToString());
        }

        // The kind filter applies only when show is plugins, matching the field's ShowWhen
        // condition. With show all, every plugin is listed whatever its kind.
        var allPlugins = Entries(data, "plugins", show is "plugins" or "all", p =>
            show != "plugins" || kind.Length == 0 || S(p["kind"]) == kind);
        var allTemplates = Entries(data, "templates", show is "templates" or "all");
        var allComponents = Entries(data, "components", show is "components" or "all");
        // LINQ runs lazily, so only the entries that Take keeps are localized. allPlugins and the
        // other all* lists stay untrimmed for the total shown in the count line.
        var plugins = allPlugins.Select(x => Localized(x, ctx.Locale)).Take(limit).ToList();
        var templates = allTemplates.Select(x => Localized(x, ctx.Locale)).Take(limit).ToList();
        var components = allComponents.Select(x => Localized(x, ctx.Locale)).Take(limit).ToList();

        // The total counts the cards actually rendered, after the per-kind limit.
        var total = plugins.Count + templates.Count + components.Count;
        var all = show == "all";
        // mixed is true only with show all and at least two non-empty kinds. For example, 5
        // plugins, 0 templates and 3 components give true; 5 plugins and nothing else give false.
        var mixed = all && new[] { plugins.Count, templates.Count, components.Count }.Count(n => n > 0) > 1;
        // Tabs only when several kinds are shown, a search only above six entries.
        var filtersOn = mixed || total > 6;
        // Examples: show plugins with 9 cards gives a search without tabs. Show all with 3 plugins
        // and 2 templates gives tabs without a search, because the total is 5.
        if (filtersOn)
        {
            // The bar is rendered hidden and the script unhides it, so without JavaScript no
            // controls appear that would do nothing.
            sb.Append("<div class=\"se-bar\" hidden>");
            if (mixed)
            {
                sb.Append("<div class=\"se-tabs\">");
                // The "all" tab has an empty key, which the script's apply treats as no tab
                // filter. It is the only tab rendered as pressed.
                Tab(sb, "", ctx.T("se.tabAll"), total, counts, true);
                if (plugins.Count > 0) Tab(sb, "plugins", ctx.T("se.o.plugins"), plugins.Count, counts);
                if (templates.Count > 0) Tab(sb, "templates", ctx.T("se.o.templates"), templates.Count, counts);
                if (components.Count > 0) Tab(sb, "components", ctx.T("se.o.components"), components.Count, counts);
                sb.Append("</div>");
            }
            // The search box uses the same threshold of six as filtersOn. The placeholder and
            // aria-label are encoded because they come from the string tables.
            if (total > 6) sb.Append("<input type=\"search\" class=\"se-search\" placeholder=\"" + E(ctx.T("se.search"))
                               + "\" aria-label=\"" + E(ctx.T("se.search")) + "\" autocomplete=\"off\">");
            sb.Append("</div>");
        }
        // With show all, the group headings carry the counts instead. Here the number is the
        // untrimmed total, so a limit of 3 out of 20 plugins still reads 20.
        if (counts && !all)
        {
            var parts = new List<string>();
            if (show == "plugins") parts.Add(Count(ctx, "se.count.plugins", allPlugins.Count));
            if (show == "templates") parts.Add(Count(ctx, "se.count.templates", allTemplates.Count));
            if (show == "components") parts.Add(Count(ctx, "se.count.components", allComponents.Count));
            sb.Append("<p class=\"se-counts\">").Append(E(string.Join(" · ", parts))).Append("</p>");
        }

        // With a single kind, the group is written even when it is empty. With show all, empty
        // kinds are left out entirely, which keeps the tab count and the group count in agreement.
        if (show == "plugins" || all && plugins.Count > 0)
        {
            // A null title means the group has no sub-heading; this happens when only one kind is
            // shown.
            OpenGroup(sb, "plugins", all ? ctx.T("se.o.plugins") : null, plugins.Count, counts, cols);
            foreach (var p in plugins) PluginCard(sb, ctx, p);
            // Closes the grid and the group that OpenGroup opened; the card loops for templates
            // and components below do the same.
            sb.Append("</div></div>");
        }
        if (show == "templates" || all && templates.Count > 0)
        {
            OpenGroup(sb, "templates", all ? ctx.T("se.o.templates") : null, templates.Count, counts, cols);
            foreach (var t in templates) TemplateCard(sb, t);
            sb.Append("</div></div>");
        }
        if (show == "components" || all && components.Count > 0)
        {
            OpenGroup(sb, "components", all ? ctx.T("se.o.components") : null, components.Count, counts, cols);
            foreach (var c in components) ComponentCard(sb, c);
            sb.Append("</div></div>");
        }
        // Shown only when every chosen kind is empty after filtering and the limit.
        if (total == 0) sb.Append("<p class=\"se-empty\">" + E(ctx.T("se.none")) + "</p>");
        // A placeholder for the script's apply function, which unhides it when the current tab and
        // search leave no visible card.
        if (mixed || filtersOn) sb.Append("<p class=\"se-empty se-nohit\" role=\"status\" hidden>" + E(ctx.T("se.nothing")) + "</p>");

        var moreUrl = Val("moreUrl");
        var moreText = Val("moreText");
        // The more button is rendered only when both its text and its URL are set. A URL starting
        // with "//" is refused because it would point to another host.
        if (moreText.Length > 0 && moreUrl.Length > 0
            // Site link only: relative paths or https – no javascript:, data: or http links.
            && ((moreUrl.StartsWith('/') && !moreUrl.StartsWith("//"))
                || moreUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
        {
            // The accepted URL is still HTML-encoded inside the attribute.
            sb.Append("<p class=\"se-more\"><a class=\"btn\" href=\"").Append(E(moreUrl)).Append("\">")
              .Append(E(moreText)).Append("</a></p>");
        }
        // The styles and the script are appended to every fragment. The window.seStore guard in
        // the script stops several blocks on one page from binding the document handlers twice.
        return PluginResult.Fragment(sb.Append("</div></section>").Append(Css).Append(Script).ToString());
    }

    // ── Markup (site) ──────────────────────────────────────────────────────

    static void Tab(StringBuilder sb, string key, string label, int count, bool counts, bool on = false)
    {
        // key is appended unencoded; every caller passes a fixed literal. The value must equal a
        // group's data-se-group for the script's tab filter to match.
        sb.Append("<button type=\"button\" class=\"se-tab\" data-se-tab=\"").Append(key)
          .Append("\" aria-pressed=\"").Append(on ? "true" : "false").Append("\">").Append(E(label));
        if (counts) sb.Append("<span>").Append(N(count)).Append("</span>");
        sb.Append("</button>");
    }

    /// <summary>Opens a group of cards, with a titled heading and count when a title is given, and its grid.</summary>
    static void OpenGroup(StringBuilder sb, string key, string? title, int count, bool counts, string cols)
    {
        // This key is compared with the pressed tab's data-se-tab value, which is how the script
        // decides which groups a tab shows.
        sb.Append("<div class=\"se-group\" data-se-group=\"").Append(key).Append("\">");
        if (title != null)
        {
            sb.Append("<h3 class=\"se-sub\">").Append(E(title));
            if (counts) sb.Append(" <span class=\"se-n\">").Append(N(count)).Append("</span>");
            sb.Append("</h3>");
        }
        sb.Append("<div class=\"se-grid se-cols-").Append(cols).Append("\">");
    }

    /// <summary>A plugin card: cover picture with up to four thumbnails, and a detail layer behind it.</summary>
    static void PluginCard(StringBuilder sb, IPluginContext ctx, JsonObject p)
    {
        // Any kind other than "native", including a missing one, is shown as a script plugin.
        var native = S(p["kind"]) == "native";
        var key = S(p["key"]);
        var name = S(p["name"]);
        var desc = S(p["description"]);
        // At most eight pictures, each with a positive id, in catalogue order.
        var pics = Pictures(p);
        // Picture URLs point at this plugin's own relative route, never at the source directly.
        // ImageAsync serves them and checks the key and id against the catalogue.
        string src(int i) => ImageRoute + "/" + Uri.EscapeDataString(key) + "/" + N(pics[i].Id);
        // The alt text falls back to the plugin name when the caption is empty.
        string alt(int i) => pics[i].Caption.Length > 0 ? pics[i].Caption : name;

        // Writes the start of a lightbox anchor. With a picture, the anchor is left open so the
        // caller can add a badge and then close it. Without one, it is closed here as a hidden
        // link, so the lightbox group still holds every picture in order.
        void Link(int i, string cls, bool withPicture)
        {
            sb.Append("<a");
            if (cls.Length > 0) sb.Append(" class=\"").Append(cls).Append('"');
            sb.Append(" href=\"").Append(E(src(i))).Append("\" data-lightbox data-caption=\"")
              .Append(E(pics[i].Caption)).Append('"');
            if (!withPicture) { sb.Append(" hidden></a>"); return; }
            sb.Append("><img src=\"").Append(E(src(i))).Append("\" alt=\"").Append(E(alt(i)))
              .Append("\" loading=\"lazy\">");
        }

        var badge = ctx.T(native ? "se.o.kindNative" : "se.o.kindScript");
        var cls = native ? "se-native" : "se-script";
        // The search text is lowercased, and the script lowercases the query, so matching is
        // case-insensitive.
        sb.Append("<article class=\"se-card se-plugin\" data-se-text=\"")
          .Append(E(SearchText(name, desc, S(p["publisher"]), key))).Append("\"");
        // Gives each card its own gallery in the site's lightbox, keyed by the plugin.
        if (pics.Count > 0) sb.Append(" data-lightbox-group=\"se-").Append(E(key)).Append('"');
        sb.Append("><div class=\"se-media\">");
        // Picture layout by count. One picture gives a cover only. Two give a cover with a count
        // badge. Three or more give a cover plus a thumbnail strip.
        var strip = pics.Count >= 3;
        if (pics.Count > 0)
        {
            // Two pictures get a count badge on the cover; three or more get a thumbnail strip.
            Link(0, "se-cover", true);
            if (pics.Count == 2) sb.Append("<span class=\"se-count\">").Append(E(Count(ctx, "se.pictures", pics.Count))).Append("</span>");
            sb.Append("</a>");
        }
        else sb.Append("<span class=\"se-ph\" aria-hidden=\"true\">").Append(E(Initials(name))).Append("</span>");
        sb.Append("<span class=\"se-badge ").Append(cls).Append("\">").Append(E(badge)).Append("</span></div>");
        // Example with 7 pictures: picture 0 is the cover, pictures 1 to 4 are visible thumbnails,
        // and 5 and 6 are hidden anchors. With 2 pictures, picture 1 becomes a hidden anchor
        // because there is no strip.
        if (pics.Count > 1)
        {
            if (strip) sb.Append("<div class=\"se-thumbs\">");
            for (var i = 1; i < pics.Count; i++)
            {
                if (!strip || i > 4) { Link(i, "", false); continue; }
                // Example with 8 pictures: the cover and four thumbnails are visible, and the
                // fourth thumbnail shows +3, which is 8 − 4 − 1 hidden pictures.
                Link(i, "", true);
                // +N on the fourth thumbnail when there are more.
                if (i == 4 && pics.Count > 5)
                    sb.Append("<span class=\"se-plus\">+").Append(N(pics.Count - 4 - 1)).Append("</span>");
                sb.Append("</a>");
            }
            if (strip) sb.Append("</div>");
        }
        sb.Append("<div class=\"se-body\"><h3>").Append(E(name)).Append("</h3>");
        Publisher(sb, ctx, p);
        // The summary first, the description as a fallback.
        var sum = S(p["summary"]);
        var teaser = sum.Length > 0 ? sum : desc;
        if (teaser.Length > 0) sb.Append("<p class=\"se-desc\">").Append(E(teaser)).Append("</p>");
        sb.Append("<div class=\"se-foot\"><span class=\"se-chip\">")
          .Append(E(ctx.T("se.version", S(p["version"])))).Append("</span>");
        // An update value that is not a plain yyyy-MM-dd date gives null, and the date is then
        // left out of the footer.
        var day = Day(S(p["updated"]), ctx.Locale);
        if (day is not null) sb.Append("<span>").Append(E(day)).Append("</span>");
        // The button stretches over the whole card and opens the detail layer; the
        // images and the publisher link sit above it and keep their own purpose.
        sb.Append("<button type=\"button\" class=\"se-open\" data-se-open hidden>")
          .Append(E(ctx.T("se.details"))).Append(" <span aria-hidden=\"true\">→</span></button></div></div>");
        // The detail layer is written inside the article so the script can find it from the card.
        // On first open, the script moves it to the page body and keeps a reference on the card as
        // sePanel, because the layer is then no longer a descendant of the card.
        sb.Append("<div class=\"se-detail\" role=\"dialog\" aria-modal=\"true\" aria-label=\"")
          .Append(E(name)).Append("\" hidden><div class=\"se-dbox\">")
          .Append("<button type=\"button\" class=\"se-x\" data-se-close aria-label=\"")
          .Append(E(ctx.T("se.close"))).Append("\">×</button>")
          .Append("<div class=\"se-dhead\"><span class=\"se-mono ").Append(cls).Append("\" aria-hidden=\"true\">")
          .Append(E(Initials(name))).Append("</span><div><h3>").Append(E(name)).Append("</h3>");
        Publisher(sb, ctx, p);
        sb.Append("</div><span class=\"se-badge ").Append(cls).Append("\">").Append(E(badge)).Append("</span></div>");
        if (pics.Count > 0)
        {
            // se-one and se-two change the column width of the strip. Three or more pictures use
            // the default width and get the arrows below.
            sb.Append("<div class=\"se-strip\"><div class=\"se-dpics").Append(pics.Count == 1 ? " se-one" : pics.Count == 2 ? " se-two" : "")
              .Append("\" role=\"group\" aria-label=\"").Append(E(Count(ctx, "se.pictures", pics.Count))).Append("\">");
            for (var j = 0; j < pics.Count; j++)
            {
                // data-se-pic is the index among the card's lightbox anchors, and the script
                // clicks the anchor at that index. This is why every picture has an anchor on the
                // card, including the hidden ones.
                sb.Append("<button type=\"button\" data-se-pic=\"").Append(N(j))
                  .Append("\"><span class=\"se-shot\"><img src=\"").Append(E(src(j))).Append("\" alt=\"")
                  .Append(E(alt(j))).Append("\" loading=\"lazy\"></span>");
                if (pics[j].Caption.Length > 0) sb.Append("<span class=\"se-cap\">").Append(E(pics[j].Caption)).Append("</span>");
                sb.Append("</button>");
            }
            sb.Append("</div>");
            // The arrows start hidden. The script's arrows function shows each one only when there
            // is room to scroll in its direction.
            if (pics.Count > 2)
                sb.Append("<button type=\"button\" class=\"se-arrow se-prev\" data-se-scroll=\"-1\" aria-label=\"")
                  .Append(E(ctx.T("se.prev"))).Append("\" hidden>‹</button>")
                  .Append("<button type=\"button\" class=\"se-arrow se-next\" data-se-scroll=\"1\" aria-label=\"")
                  .Append(E(ctx.T("se.next"))).Append("\" hidden>›</button>");
            sb.Append("</div>");
        }
        sb.Append("<div class=\"se-dcols\"><div class=\"se-dtext\">");
        // Each non-blank line of the description becomes a paragraph. The card itself shows the
        // summary instead, when there is one.
        foreach (var para in desc.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            sb.Append("<p>").Append(E(para)).Append("</p>");
        sb.Append("</div><dl class=\"se-facts\">");
        // Fact skips empty values, so a missing version, date or publisher simply drops its row.
        Fact(sb, ctx.T("se.fact.version"), S(p["version"]));
        Fact(sb, ctx.T("se.fact.updated"), Day(S(p["updated"]), ctx.Locale) ?? "");
        // The API note is added only for native plugins that carry a non-empty api value.
        Fact(sb, ctx.T("se.fact.kind"), native
            ? ctx.T("se.o.kindNative") + (S(p["api"]) is { Length: > 0 } a ? " · " + ctx.T("se.fact.api", a) : "")
            : ctx.T("se.o.kindScript"));
        Fact(sb, ctx.T("se.fact.publisher"), S(p["publisher"]));
        if (pics.Count > 0) Fact(sb, ctx.T("se.fact.pictures"), N(pics.Count));
        sb.Append("</dl></div><p class=\"se-install\">").Append(E(ctx.T("se.install")));
        // Native plugins get an extra install note, and the note's key depends on the selected
        // source.
        if (native) sb.Append(' ').Append(E(ctx.T(Source(ctx) == "matcms" ? "se.installNativeSigned" : "se.installNative")));
        sb.Append("</p></div></div></article>");
    }

    /// <summary>
    /// Called twice per plugin, once for the card and once for the detail header, so both show the
    /// same publisher line.
    /// </summary>
    static void Publisher(StringBuilder sb, IPluginContext ctx, JsonObject p)
    {
        var who = S(p["publisher"]);
        if (who.Length == 0) return;
        sb.Append("<div class=\"se-publisher\">").Append(E(ctx.T("se.by"))).Append(' ');
        // Only an absolute http(s) URL becomes a link that opens in a new tab. Anything else shows
        // the name in bold without a link.
        var url = SafeUrl(S(p["publisherUrl"]));
        if (url.Length > 0) sb.Append("<a href=\"").Append(E(url)).Append("\" rel=\"noopener noreferrer\" target=\"_blank\">")
                               .Append(E(who)).Append("</a>");
        else sb.Append("<strong>").Append(E(who)).Append("</strong>");
        sb.Append("</div>");
    }

    static void Fact(StringBuilder sb, string label, string value)
    {
        if (value.Length == 0) return;
        sb.Append("<div><dt>").Append(E(label)).Append("</dt><dd>").Append(E(value)).Append("</dd></div>");
    }

    /// <summary>The template shown in its own colours as a small site preview. Only validated hex colours and sanitised font names reach the style; anything else falls back per role.</summary>
    static void TemplateCard(StringBuilder sb, JsonObject t)
    {
        var name = S(t["name"]);
        // Colours may sit in a nested look object or on the record itself. For each field, Of
        // prefers the look value and falls back to the top-level value.
        var look = t["look"] as JsonObject ?? t;
        string Of(string f) => S(look[f]).Length > 0 ? S(look[f]) : S(t[f]);
        // Each role falls back to a fixed colour or to another role. For example, text falls back
        // to the heading colour and the header background to the page background, so the preview
        // always has a full palette.
        var accent = Hex(Of("accent")) ?? Hex(S(t["accentColor"])) ?? "#888888";
        var bg = Hex(Of("background")) ?? "#ffffff";
        var head = Hex(Of("heading")) ?? "#111111";
        var text = Hex(Of("text")) ?? head;
        var headerBg = Hex(Of("headerBg")) ?? Hex(Of("headerBackground")) ?? bg;
        var headerText = Hex(Of("headerText")) ?? head;
        // alt and secondary may stay null. In the style below, a missing alt falls back to a light
        // tint of the accent.
        var alt = Hex(Of("alt"));
        var secondary = Hex(Of("secondary"));
        // NumberStyles.None rejects signs and spaces. The value is clamped to 0–40 and halved for
        // the miniature: 12 becomes 6px, 5 becomes 2.5px, and a missing value becomes 4, which
        // gives 2px.
        var radius = int.TryParse(Of("buttonRadius"), NumberStyles.None, CultureInfo.InvariantCulture, out var r) ? Math.Clamp(r, 0, 40) : 4;
        // bodyFont is never applied to the preview; it appears only in the font list under the
        // card.
        var headingFont = Font(Of("headingFont"));
        var bodyFont = Font(Of("bodyFont"));
        // Only hex values, numbers, the color-mix literal and the filtered font name enter this
        // string. The string is still HTML-encoded when it is placed in the style attribute.
        var style = new StringBuilder()
            .Append("--ta:").Append(accent).Append(";--tb:").Append(bg).Append(";--th:").Append(head)
            .Append(";--tx:").Append(text).Append(";--thb:").Append(headerBg).Append(";--tht:").Append(headerText)
            .Append(";--tl:").Append(alt ?? "color-mix(in srgb," + accent + " 9%,#fff)")
            .Append(";--tr:").Append((radius / 2d).ToString("0.#", CultureInfo.InvariantCulture)).Append("px");
        if (headingFont.Length > 0) style.Append(";--tf:'").Append(headingFont).Append("',sans-serif");

        sb.Append("<article class=\"se-card se-template\" data-se-text=\"")
          .Append(E(SearchText(name, S(t["description"])))).Append("\">")
          .Append("<div class=\"se-tpl\" style=\"").Append(E(style.ToString())).Append("\" aria-hidden=\"true\">")
          .Append("<div class=\"se-tpl-head\"><i></i><b></b><b></b><b></b></div>")
          .Append("<div class=\"se-tpl-hero\"><strong>").Append(E(name)).Append("</strong>")
          .Append("<span></span><span></span><p><em></em><em></em></p></div>")
          .Append("<div class=\"se-tpl-band\"><span></span><span></span><span></span></div></div>")
          .Append("<div class=\"se-body\"><h3>").Append(E(name)).Append("</h3>");
        var desc = S(t["description"]);
        if (desc.Length > 0) sb.Append("<p class=\"se-desc\">").Append(E(desc)).Append("</p>");
        sb.Append("<div class=\"se-foot se-swatches\">");
        void Dot(string? col)
        {
            // col is appended unencoded because every value passed in comes from Hex or a fixed
            // colour literal.
            if (col is not null) sb.Append("<i style=\"background:").Append(col).Append("\"></i>");
        }
        // Distinct drops repeated colours, so an accent equal to the heading colour shows a single
        // dot. Missing alt and secondary values are skipped.
        foreach (var col in new[] { accent, secondary, alt, head }.OfType<string>().Distinct()) Dot(col);
        var fonts = new[] { headingFont, bodyFont }.Where(f => f.Length > 0).Distinct().ToList();
        if (fonts.Count > 0) sb.Append("<span>").Append(E(string.Join(" · ", fonts))).Append("</span>");
        sb.Append("</div></div></article>");
    }

    static void ComponentCard(StringBuilder sb, JsonObject c)
    {
        var name = S(c["name"]);
        // Reduce the catalogue's icon to an icon name of lowercase letters, digits and dashes; anything else becomes the puzzle icon.
        var icon = S(c["icon"]).Trim();
        // Accepts "ti ti-name", "ti-name" or a bare name. For example, "ti ti-bolt" becomes
        // "ti-bolt" here and "bolt" after the next line.
        if (icon.StartsWith("ti ", StringComparison.Ordinal)) icon = icon[3..].Trim();
        if (icon.StartsWith("ti-", StringComparison.Ordinal)) icon = icon[3..];
        // Only values that pass this check reach the class attribute, which is why the icon is
        // appended unencoded below. Anything empty, longer than 40 characters or containing other
        // characters becomes the puzzle icon.
        if (icon.Length > 40 || icon.Length == 0 || !icon.All(ch => ch is (>= 'a' and <= 'z') or (>= '0' and <= '9') or '-'))
            icon = "puzzle";
        sb.Append("<article class=\"se-card se-component\" data-se-text=\"")
          .Append(E(SearchText(name, S(c["description"]), S(c["type"])))).Append("\">")
          .Append("<span class=\"se-cicon\" aria-hidden=\"true\"><i class=\"ti ti-").Append(icon).Append("\"></i></span>")
          .Append("<div class=\"se-body\"><h3>").Append(E(name)).Append("</h3>");
        var desc = S(c["description"]);
        if (desc.Length > 0) sb.Append("<p class=\"se-desc\">").Append(E(desc)).Append("</p>");
        var type = S(c["type"]);
        if (type.Length > 0) sb.Append("<code class=\"se-type\">").Append(E(type)).Append("</code>");
        sb.Append("</div></article>");
    }

    // Every field this block matches on, joined and lowercased once.
    static string SearchText(params string[] parts)
        => string.Join(" ", parts.Where(x => x.Length > 0)).ToLowerInvariant();

    /// <summary>Accepts "#rrggbb" only and returns it lowercase; anything else is null.</summary>
    public static string? Hex(string v)
        => v is { Length: 7 } && v[0] == '#' && v.Skip(1).All(Uri.IsHexDigit) ? v.ToLowerInvariant() : null;

    /// <summary>A font name of letters, digits and spaces only, so the result fits CSS inside single quotes and inside a style attribute unencoded.</summary>
    public static string Font(string v)
    {
        // Example: " Open Sans " becomes "Open Sans", while "Open-Sans" becomes "" because of the
        // dash.
        v = v.Trim();
        return v.Length is > 0 and <= 40 && v.All(ch => ch is (>= 'A' and <= 'Z') or (>= 'a' and <= 'z') or (>= '0' and <= '9') or ' ')
            ? v : "";
    }

    /// <summary>Up to two initials from the first two words, "?" when there is none.</summary>
    public static string Initials(string name)
    {
        // Example: "Image Gallery" gives IG, "(beta) tools" gives BT, and "#tag x" gives X,
        // because a word starting with a symbol is dropped. An empty name gives "?".
        var p = name.Split([' ', '-', '(', ')', '_', '.', '/'], StringSplitOptions.RemoveEmptyEntries)
                    .Where(w => char.IsLetterOrDigit(w[0])).ToList();
        return p.Count switch { 0 => "?", 1 => p[0][..1].ToUpperInvariant(),
                                _ => (p[0][..1] + p[1][..1]).ToUpperInvariant() };
    }

    // ───────────────────────────────────────────────────────────────────────
    // Helpers
    // ───────────────────────────────────────────────────────────────────────

    /// <summary>"dd.MM.yyyy" in a German locale, "d MMM yyyy" anywhere else; null when updated is not a date at all.</summary>
    static string? Day(string updated, string locale)
        => updated.Length == 10
           && DateTime.TryParseExact(updated, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? d.ToString(locale.StartsWith("de", StringComparison.OrdinalIgnoreCase) ? "dd.MM.yyyy" : "d MMM yyyy", CultureInfo.InvariantCulture)
            : null;

    /// <summary>Empty unless the URL is an absolute http(s) link – javascript:, data: and co never reach an href.</summary>
    public static string SafeUrl(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var u) && (u.Scheme == Uri.UriSchemeHttps || u.Scheme == Uri.UriSchemeHttp)
            ? u.AbsoluteUri : "";

    // One picture reference of a plugin.
    public sealed record Picture(int Id, string Caption);

    /// <summary>The plugin's picture references ({id, caption}) with a positive id, at most eight.</summary>
    public static List<Picture> Pictures(JsonObject p)
        => (p["images"] as JsonArray ?? [])
            .OfType<JsonObject>()
            .Select(img => img["id"] is JsonValue v && v.TryGetValue<int>(out var id) && id > 0
                ? new Picture(id, S(img["caption"]))
                : null)
            .Where(x => x != null)
            .Select(x => x!)
            .Take(8)
            .ToList();

    /// <summary>Fetch one plugin's picture from the selected source and keep it as (cached) bytes. Only picture ids the catalogue itself lists are proxied, 3 MB at most, with no redirect followed, so the route is no open proxy: a picture the plugin does not carry is 404.</summary>
    public static async Task<PluginResult> ImageAsync(IPluginContext ctx, CancellationToken ct)
    {
        var request = ctx.Request;
        var key = request.R("key") ?? "";
        // NumberStyles.None accepts digits only, so a sign or surrounding spaces give 404. "007"
        // parses as 7, and since N(7) is "7", both forms share one cache entry.
        if (!int.TryParse(request.R("id"), NumberStyles.None, CultureInfo.InvariantCulture, out var id) || id <= 0)
            return PluginResult.NotFound();
        // Origin and source are part of the key, so switching either never serves a picture cached for the other.
        var cacheKey = BaseUrl(ctx) + "|" + Source(ctx) + "|" + key + "/" + N(id);
        // A cache hit is served without checking the catalogue again; entries are only ever stored
        // after that check has passed.
        if (Pics.TryGetValue(cacheKey, out var hit))
            return Answer(hit);

        // Uses the cached catalogue. When no catalogue is available, data is null, the lookup
        // below finds nothing, and the answer is 404.
        var (data, _) = await CatalogAsync(ctx, false, ct);
        var plug = (data?["plugins"] as JsonArray ?? []).OfType<JsonObject>()
            .FirstOrDefault(p => S(p["key"]) == key);
        // The requested key and id are used only after they match a listed plugin and one of its
        // listed pictures; any other combination is 404.
        if (plug is null || !Pictures(plug).Any(x => x.Id == id)) return PluginResult.NotFound();
        // Checked again because the fetch below needs a non-null origin.
        if (BaseUrl(ctx) is not { } url) return PluginResult.NotFound();
        try
        {
            // Redirects are not followed, so a 3xx answer is simply an unsuccessful status and
            // gives 404.
            using var http = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false })
            {
                Timeout = TimeSpan.FromSeconds(10),
                MaxResponseContentBufferSize = MaxPictureBytes,
            };
            http.DefaultRequestHeaders.UserAgent.ParseAdd(Agent);
            // ResponseHeadersRead returns once the headers arrive, so a declared Content-Length
            // above the limit is rejected below before any body is read.
            using var res = await http.GetAsync(url + ImagePath(ctx, key, id), HttpCompletionOption.ResponseHeadersRead, ct);
            if (!res.IsSuccessStatusCode || res.Content.Headers.ContentLength > MaxPictureBytes)
                return PluginResult.NotFound();
            var bytes = await res.Content.ReadAsByteArrayAsync(ct);
            // The length is checked again after the read. The type is taken from the leading bytes
            // rather than the upstream header, and a body that Sniff does not recognise gives 404
            // and is not cached.
            if (bytes.Length > MaxPictureBytes || Sniff(bytes) is not { } type) return PluginResult.NotFound();
            // The ETag is the first 16 hex characters of the SHA-256 of the bytes, in quotes, so
            // identical bytes always get the same tag.
            var pic = new Pic(bytes, type, "\"" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes))[..16] + "\"", DateTime.UtcNow);
            // The picture is stored before eviction runs, so the ceiling is checked with the new
            // entry already counted.
            Pics[cacheKey] = pic;
            // Oldest entry out first once above the ceiling; the entry just stored stays.
            while (Pics.Values.Sum(x => (long)x.Bytes.Length) > MaxCachedBytes && Pics.Count > 1)
            {
                // Each round sums the whole cache and removes the entry with the oldest At. The
                // loop stops below the ceiling, when only one entry is left, or when the oldest
                // entry is the one just stored.
                var old = Pics.OrderBy(x => x.Value.At).First().Key;
                if (old == cacheKey) break;
                Pics.TryRemove(old, out _);
            }
            return Answer(pic);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            // The failure is logged and answered with 404. Nothing is cached, so the next request
            // for this picture tries the source again.
            ctx.Log("Store-Einblick picture: " + ex.Message);
            return PluginResult.NotFound();
        }
    }

    /// <summary>
    /// Served with one day of public caching, the ETag derived from the content, and nosniff so
    /// that browsers keep the sniffed type.
    /// </summary>
    static PluginResult Answer(Pic p)
        => PluginResult.File(p.Bytes, p.Type).WithHeader("Cache-Control", "public, max-age=86400")
            .WithHeader("ETag", p.ETag).WithHeader("X-Content-Type-Options", "nosniff");

    /// <summary>MIME type from the bytes rather than the upstream header: PNG, JPEG and WebP only, anything else is null.</summary>
    public static string? Sniff(byte[] b)
        => b.Length > 8 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47 ? "image/png"
           : b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF ? "image/jpeg"
           : b.Length > 12 && b[0] == 0x52 && b[1] == 0x49 && b[2] == 0x46 && b[3] == 0x46
               && b[8] == 0x57 && b[9] == 0x45 && b[10] == 0x42 && b[11] == 0x50 ? "image/webp" : null;

    // ───────────────────────────────────────────────────────────────────────
    // Admin "Status" page
    // ───────────────────────────────────────────────────────────────────────

    /// <summary>
    /// Whether the catalogue answers, with counts per kind and the endpoint in use;
    /// the refresh button fetches the catalogue afresh.
    /// </summary>
    public static async Task<PluginResult> StatusAsync(
        IPluginContext ctx, CancellationToken ct)
    {
        // Only ?refresh=1 forces a fetch. Otherwise the page shows the same cached or back-off
        // result the site sees.
        var (data, err) = await CatalogAsync(ctx, ctx.Request.Q("refresh") == "1", ct);
        // The native count considers only array entries that are objects, the same entries the
        // block renders.
        var plugins = data?["plugins"] is JsonArray ja ? ja.OfType<JsonObject>() : [];
        // Counts every element in the array as it stands, including entries that are not objects.
        int C(string key) => (data?[key] as JsonArray)?.Count ?? 0;
        // Without data, the alert shows the error message and null is passed in place of the
        // stats. The line with the endpoint path is added in both cases.
        var page = Ui.Stack(
            Ui.PageHead(ctx.T("se.status.sub"), ctx.T("se.nav"),
                Ui.Button(ctx.T("se.status.refresh"), "?refresh=1", UiButtonKind.Primary, "ti-refresh", true)),
            data is null
                ? Ui.Alert(err ?? ctx.T("se.err.fetch"), UiTone.Danger)
                : Ui.Alert(ctx.T("se.status.ok", BaseUrl(ctx) ?? ""), UiTone.Ok),
            data is null ? null : Ui.Stats(
                Ui.Stat(ctx.T("se.o.plugins"), C("plugins").ToString(CultureInfo.InvariantCulture),
                    ctx.T("se.status.natives", plugins.Count(p => S(p["kind"]) == "native"))),
                Ui.Stat(ctx.T("se.o.templates"), C("templates").ToString(CultureInfo.InvariantCulture)),
                Ui.Stat(ctx.T("se.o.components"), C("components").ToString(CultureInfo.InvariantCulture))),
            Ui.Muted(ctx.T("se.status.how", CatalogPath(ctx))));
        return PluginResult.Page(page, ctx.T("se.nav"));
    }
}
