// Stand-in for the store the plugin reads (a cloud's store and the core store): serves the catalogue file and the
// plugins' picture files from a data folder (--data, else data/ beside the program).
var app = StoreStub.Create(args);
app.Run();

public static class StoreStub
{
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var data = Path.GetFullPath(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
        IResult Catalog() => Results.File(Path.Combine(data, "catalog.json"), "application/json");
        // A picture is pictures/{key}/{id}.{any extension}.
        IResult Picture(string key, int id)
        {
            var dir = Path.Combine(data, "pictures", key);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, id + ".*").FirstOrDefault() : null;
            return file is null ? Results.NotFound() : Results.File(file, "application/octet-stream");
        }
        app.MapGet("/api/public/store", Catalog);
        app.MapGet("/store/api/catalog", Catalog);
        app.MapGet("/api/public/store/plugins/{key}/image/{id:int}", Picture);
        app.MapGet("/store/api/plugins/{key}/images/{id:int}", Picture);
        return app;
    }
}
