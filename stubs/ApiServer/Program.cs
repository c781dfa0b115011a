// Stand-in for the work-order API server: POST /api/v1/workorder takes the multipart form that the
// app's ApiService sends and answers {"status":"ok"} only for a complete form. It prints one line
// per request with the fields and file sizes it got, and listens where --urls says.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var fields = new[] { "token", "name", "email", "work_order", "images" };
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
app.MapPost("/api/v1/workorder", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    Console.WriteLine(string.Join(" ", fields.Select(f => f + "=" + form[f]).Concat(form.Files.Select(f => f.Name + ":" + f.Length + "B"))));
    var images = int.TryParse(form["images"], out var count) ? count : 0;
    var files = new[] { "work_order_image" }.Concat(Enumerable.Range(1, Math.Max(images, 0)).Select(i => "image_" + i));
    var complete = fields.All(f => !string.IsNullOrEmpty(form[f])) && images >= 1 && files.All(f => form.Files[f]?.Length > 0);
    return Results.Json(new { status = complete ? "ok" : "incomplete" });
});
app.Run();
