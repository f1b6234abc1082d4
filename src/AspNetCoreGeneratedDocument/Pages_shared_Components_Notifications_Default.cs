/*
 * Writes a fixed notification bell dropdown for the navbar, together with CSS for the notification
 * items that other code adds to it. The markup holds only empty or starting placeholders: a hidden
 * red badge dot, a count of 0 and an empty notificationList container. Scripts must find these by
 * id or class to show real notifications. The view reads no model, so the output is the same on
 * every render.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace AspNetCoreGeneratedDocument
{
    internal sealed class Pages_shared_Components_Notifications_Default : RazorPage<object>
    {
        /// <summary>
        /// The data-bs-auto-close value of outside keeps the dropdown open while the user clicks
        /// inside it, and it closes only on a click elsewhere. The badge dot starts with d-none, so
        /// it is hidden until that class is removed. The bell anchor's javascript:void(0) href
        /// keeps the page from navigating when it is clicked. In the styles, buttons inside a
        /// notification item sit at opacity 0 and fade in over 0.3 seconds on hover. They can still
        /// receive clicks while invisible, because opacity alone does not disable pointer events.
        /// </summary>
        private const string Markup =
            "<li class=\"nav-item dropdown-notifications navbar-dropdown dropdown me-3 me-xl-2\">\n" +
            "\n" +
            "    <a class=\"nav-link btn btn-text-secondary btn-icon rounded-pill dropdown-toggle hide-arrow\"\n" +
            "       href=\"javascript:void(0);\"\n" +
            "       data-bs-toggle=\"dropdown\"\n" +
            "       data-bs-auto-close=\"outside\"\n" +
            "       aria-expanded=\"false\"\n" +
            "       id=\"bellNotificationsDropdown\">\n" +
            "        <span class=\"position-relative\">\n" +
            "            <i class=\"fas fa-bell fa-lg\"></i>\n" +
            "            <span class=\"badge rounded-pill bg-danger badge-dot badge-notifications border d-none\"></span>\n" +
            "        </span>\n" +
            "    </a>\n" +
            "    <ul class=\"dropdown-menu dropdown-menu-end p-0\" aria-labelledby=\"bellNotificationsDropdown\">\n" +
            "        <li class=\"dropdown-menu-header border-bottom\">\n" +
            "            <div class=\"dropdown-header d-flex align-items-center py-3\">\n" +
            "                <h6 class=\"mb-0 me-auto\">Notification</h6>\n" +
            "                <div class=\"d-flex align-items-center h6 mb-0\">\n" +
            "                    <span class=\"badge bg-label-primary me-2\" id=\"notificationCount\">0</span>\n" +
            "                    <a href=\"javascript:void(0)\"\n" +
            "                       class=\"btn btn-text-secondary rounded-pill btn-icon dropdown-notifications-all\"\n" +
            "                       data-bs-toggle=\"tooltip\"\n" +
            "                       data-bs-placement=\"top\"\n" +
            "                       title=\"Mark all as read\">\n" +
            "                        <i class=\"fas fa-envelope-open\"></i>\n" +
            "                    </a>\n" +
            "                </div>\n" +
            "            </div>\n" +
            "        </li>\n" +
            "        <div id=\"notificationList\">\n" +
            "            <!-- Notifications will be dynamically added here -->\n" +
            "        </div>\n" +
            "    </ul>\n" +
            "</li>\n" +
            "\n" +
            "<style>\n" +
            "    .notification-item {\n" +
            "        transition: background-color 0.3s ease;\n" +
            "        cursor: pointer;\n" +
            "    }\n" +
            "\n" +
            "    .notification-item:hover {\n" +
            "        background-color: rgba(255, 255, 255, 0.08);\n" +
            "    }\n" +
            "\n" +
            "    .notification-item button {\n" +
            "        transition: opacity 0.3s ease;\n" +
            "        opacity: 0;\n" +
            "    }\n" +
            "\n" +
            "    .notification-item:hover button {\n" +
            "        opacity: 1;\n" +
            "    }\n" +
            "\n" +
            "    .btn-link:focus {\n" +
            "        box-shadow: none;\n" +
            "    }\n" +
            "</style>\n";

        /// <summary>
        /// These injected helpers are set by the view runtime through RazorInject before
        /// ExecuteAsync is called.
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
        /// Rendering is one synchronous write of the markup constant, so an already completed task
        /// is returned.
        /// </summary>
        public override Task ExecuteAsync()
        {
            WriteLiteral(Markup);
            return Task.CompletedTask;
        }
    }
}
