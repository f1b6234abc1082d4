/*
 * Writes a fixed toolbar entry: a cloud-download icon inside an anchor with the id
 * downloadStatusBtn. The entry has no href and no handler, so any click behaviour must be attached
 * elsewhere through that id.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace AspNetCoreGeneratedDocument
{
    internal sealed class Pages_Shared_Components_ToolbarItems_Default : RazorPage<object>
    {
        private const string Markup =
            "<div id=\"downloadProgressIcon\" class=\"nav-link\">\n" +
            "    <a id=\"downloadStatusBtn\"><i class=\"fas fa-cloud-download-alt fa-lg\"></i></a>\n" +
            "</div>\n";

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<object> Html { get; private set; }

        /// <summary>
        /// The constant is written unchanged on every render, so an already completed task is
        /// returned.
        /// </summary>
        public override Task ExecuteAsync()
        {
            WriteLiteral(Markup);
            return Task.CompletedTask;
        }
    }
}
