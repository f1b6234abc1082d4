/*
 * Writes a fixed off-canvas side panel whose download list starts out empty, plus CSS width
 * classes for off-canvas panels. The panel begins with display:none and an empty title, so other
 * code has to fill the list and show the panel. Nothing depends on a model or request data, so
 * every render produces the same output.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace AspNetCoreGeneratedDocument
{
    internal sealed class Pages_Shared_Components_DownloadStatus_Default : RazorPage<object>
    {
        /// <summary>
        /// Each size class caps the panel at 95% of the viewport width: with offcanvas-size-xl, a
        /// 500px-wide viewport gives min(475px, 600px) = 475px, while a 1200px one gives
        /// min(1140px, 600px) = 600px. For offcanvas-size-xxl the smaller term is always 90vw, so
        /// that class is simply 90% of the viewport width. The !important flag lets these values
        /// win over any other declaration of the same variable.
        /// </summary>
        private const string Markup =
            "<div class=\"offcanvas offcanvas-start offcanvas-size-xl\" tabindex=\"-1\" id=\"downloadStatus\" aria-labelledby=\"downloadStatusLabel\" style=\"display:none\">\n" +
            "    <div class=\"offcanvas-header\">\n" +
            "        <h5 class=\"offcanvas-title\" id=\"downloadStatusLabel\"></h5>\n" +
            "        <button type=\"button\" class=\"btn-close text-reset\" data-bs-dismiss=\"offcanvas\" aria-label=\"Close\"></button>\n" +
            "    </div>\n" +
            "    <div class=\"offcanvas-body\">\n" +
            "        <div class=\"card\">\n" +
            "            <div class=\"card-header\">\n" +
            "                Downloads Status\n" +
            "            </div>\n" +
            "            <div class=\"card-body\">\n" +
            "                <div id=\"resize_wrapper\">\n" +
            "                    <div class=\"card tableContainer\">\n" +
            "                        \n" +
            "                        <ul class=\"list-group list-group-flush\">\n" +
            "                            <!--li created in js-->\n" +
            "                        </ul>\n" +
            "                    </div>\n" +
            "                </div>\n" +
            "            </div>\n" +
            "        </div>\n" +
            "    </div>\n" +
            "</div>\n" +
            "<style>\n" +
            "    .offcanvas-size-xl {\n" +
            "        --bs-offcanvas-width: min(95vw, 600px) !important;\n" +
            "    }\n" +
            "\n" +
            "    .offcanvas-size-xxl {\n" +
            "        --bs-offcanvas-width: min(95vw, 90vw) !important;\n" +
            "    }\n" +
            "\n" +
            "    .offcanvas-size-md { /* add Responsivenes to default offcanvas */\n" +
            "        --bs-offcanvas-width: min(95vw, 400px) !important;\n" +
            "    }\n" +
            "\n" +
            "    .offcanvas-size-sm {\n" +
            "        --bs-offcanvas-width: min(95vw, 250px) !important;\n" +
            "    }\n" +
            "\n" +
            "</style>";

        /// <summary>
        /// The five RazorInject properties are filled by the view runtime before ExecuteAsync runs.
        /// </summary>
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
        /// The whole markup is written in one synchronous call, so an already completed task is
        /// returned.
        /// </summary>
        public override Task ExecuteAsync()
        {
            WriteLiteral(Markup);
            return Task.CompletedTask;
        }
    }
}
