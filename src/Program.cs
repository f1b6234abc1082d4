/*
 * Registers the PacsWebModule modules, builds the host, initializes the modules on it, then serves
 * requests until shutdown.
 */
using Melteria.Pacs.Web;
using Volo.Abp.AspNetCore.Mvc;

var builder = WebApplication.CreateBuilder(args);
await builder.AddApplicationAsync<PacsWebModule>().ConfigureAwait(false);
var app = builder.Build();
await app.InitializeApplicationAsync().ConfigureAwait(false);
await app.RunAsync().ConfigureAwait(false);

public partial class Program;
