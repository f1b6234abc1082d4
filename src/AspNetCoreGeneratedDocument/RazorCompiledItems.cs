using Microsoft.AspNetCore.Razor.Hosting;

// The hand-written views, at the paths their view components ask for.
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Pages_Shared_Components_DefaultDarkTheme_Default), "mvc.1.0.view", "/Pages/Shared/Components/DefaultDarkTheme/Default.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Pages_Shared_Components_DownloadStatus_Default), "mvc.1.0.view", "/Pages/Shared/Components/DownloadStatus/Default.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Pages_shared_Components_Notifications_Default), "mvc.1.0.view", "/Pages/shared/Components/Notifications/Default.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Pages_Shared_Components_ToolbarItems_Default), "mvc.1.0.view", "/Pages/Shared/Components/ToolbarItems/Default.cshtml")]
