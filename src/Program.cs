using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using torriRo.Common;

var builder = WebApplication.CreateBuilder(args);
// Property names stay as written: the grid and dropdown read result/count and CODE/CODE_DESC.
builder.Services.AddControllersWithViews().AddJsonOptions(o => o.JsonSerializerOptions.PropertyNamingPolicy = null);
privetecConfig.AgencyConnection = builder.Configuration.GetConnectionString("AgencyConnection");

var app = builder.Build();
app.UseExceptionHandler("/Home/Error");
app.UseStaticFiles();
// Client libraries installed by npm (package.json) are served under /lib.
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")), RequestPath = "/lib" });
app.UseRouting();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
app.Run();

public partial class Program { }
