/*
 * Emits an inline script that makes dark the default colour style on a visitor's first load, and
 * leaves the page alone once a style value is already in local storage. The script body lives in a
 * constant and is written from inside a tag-helper scope, so ScriptNonceTagHelper can act on the
 * script element before it is output. ExecuteAsync opens that scope, runs the helper, fills in the
 * body if the helper left it untouched, writes the result and then closes the scope.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Volo.Abp.AspNetCore.Mvc.UI.Bundling.TagHelpers;

namespace AspNetCoreGeneratedDocument
{
    internal sealed class Pages_Shared_Components_DefaultDarkTheme_Default : RazorPage<object>
    {
        private const string ScriptTagHelperId = "4a2ae220c9c876a6dffb568ec9557ad3ac8d5179202368eda03bcd133ef65d4a3293";

        /// <summary>
        /// The script only touches storage and classes when no value is stored under the key; a
        /// saved choice is left as it is. The try/catch drops any script error, such as storage
        /// being blocked, so the page still renders.
        /// </summary>
        private const string DarkThemeScript =
            "\n" +
            "    (function () {\n" +
            "        try {\n" +
            "            var el = document.documentElement;\n" +
            "            var key = 'templateCustomizer-' + el.getAttribute('data-template') + '--Style';\n" +
            "            if (!localStorage.getItem(key)) {\n" +
            "                localStorage.setItem(key, 'dark');\n" +
            "                el.classList.remove('light-style');\n" +
            "                el.classList.add('dark-style');\n" +
            "                el.setAttribute('data-style', 'dark');\n" +
            "            }\n" +
            "        } catch (e) { }\n" +
            "    })();\n";

        private readonly TagHelperRunner _tagHelperRunner = new TagHelperRunner();
        private TagHelperScopeManager _scopeManager;

        /// <summary>
        /// The scope manager is created on first use and reused for the later End call.
        /// </summary>
        private TagHelperScopeManager ScopeManager =>
            _scopeManager ??= new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);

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

        public override async Task ExecuteAsync()
        {
            // The body delegate is not called here; it runs only when the output content is
            // requested below.
            var context = ScopeManager.Begin("script", TagMode.StartTagAndEndTag, ScriptTagHelperId, () =>
            {
                WriteLiteral(DarkThemeScript);
                return Task.CompletedTask;
            });
            context.Add(CreateTagHelper<ScriptNonceTagHelper>());

            await _tagHelperRunner.RunAsync(context).ConfigureAwait(false);
            // If the helper has already set the content, the body delegate is skipped so the
            // helper's content is not overwritten.
            if (!context.Output.IsContentModified)
            {
                await context.SetOutputContentAsync().ConfigureAwait(false);
            }

            Write(context.Output);
            // End must follow Write so that the scope opened by Begin is closed only after the
            // tag's output has been written.
            ScopeManager.End();
            WriteLiteral("\n");
        }
    }
}
