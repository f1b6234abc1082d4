// Stand-in for ABP's bundling and Bootstrap tag helpers that the web project's views use.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.Options;

namespace Volo.Abp.AspNetCore.Mvc.UI.Bundling
{
    /// <summary>Named bundles: the files that abp-script-bundle and abp-style-bundle render for a name.</summary>
    public class AbpBundlingOptions
    {
        public Dictionary<string, List<string>> ScriptBundles { get; } = new();

        public Dictionary<string, List<string>> StyleBundles { get; } = new();
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.Bundling.TagHelpers
{
    [HtmlTargetElement("abp-script", Attributes = "src")]
    public class AbpScriptTagHelper : TagHelper
    {
        public string Src { get; set; } = "";

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "script";
            output.TagMode = TagMode.StartTagAndEndTag;
            output.Attributes.SetAttribute("src", Src);
        }
    }

    [HtmlTargetElement("abp-style", Attributes = "src")]
    public class AbpStyleTagHelper : TagHelper
    {
        public string Src { get; set; } = "";

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "link";
            output.TagMode = TagMode.SelfClosing;
            output.Attributes.SetAttribute("rel", "stylesheet");
            output.Attributes.SetAttribute("href", Src);
        }
    }

    [HtmlTargetElement("abp-script-bundle", Attributes = "name")]
    [HtmlTargetElement("abp-style-bundle", Attributes = "name")]
    public class AbpBundleTagHelper(IOptions<AbpBundlingOptions> options) : TagHelper
    {
        public string Name { get; set; } = "";

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            var scripts = output.TagName == "abp-script-bundle";
            var bundles = scripts ? options.Value.ScriptBundles : options.Value.StyleBundles;
            output.TagName = null;
            foreach (var file in bundles.GetValueOrDefault(Name) ?? throw new AbpException($"No bundle named {Name} is configured."))
            {
                output.Content.AppendHtml(scripts
                    ? $"<script src=\"{file}\"></script>\n"
                    : $"<link rel=\"stylesheet\" href=\"{file}\" />\n");
            }
        }
    }

    /// <summary>Stamps a script tag with the request's nonce (HttpContext.Items["ScriptNonce"]), where a policy set one.</summary>
    [HtmlTargetElement("script", Attributes = "asp-add-nonce")]
    public class ScriptNonceTagHelper : TagHelper
    {
        [HtmlAttributeName("asp-add-nonce")]
        public bool AddNonce { get; set; } = true;

        [ViewContext]
        [HtmlAttributeNotBound]
        public ViewContext ViewContext { get; set; } = default!;

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            if (AddNonce && ViewContext?.HttpContext.Items["ScriptNonce"] is string nonce)
            {
                output.Attributes.SetAttribute("nonce", nonce);
            }
        }
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Table
{
    [HtmlTargetElement("abp-table")]
    public class AbpTableTagHelper : TagHelper
    {
        public bool StripedRows { get; set; }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "table";
            output.TagMode = TagMode.StartTagAndEndTag;
            output.AddClass("table", System.Text.Encodings.Web.HtmlEncoder.Default);
            if (StripedRows)
            {
                output.AddClass("table-striped", System.Text.Encodings.Web.HtmlEncoder.Default);
            }
        }
    }
}
