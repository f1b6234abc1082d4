// Stand-in for ABP's model binder that binds posted files to RemoteStreamContent and
// List<RemoteStreamContent> properties.
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Volo.Abp.Content;

public class RemoteStreamContentModelBinderProvider : IModelBinderProvider
{
    public IModelBinder? GetBinder(ModelBinderProviderContext context)
    {
        var type = context.Metadata.ModelType;
        return type == typeof(RemoteStreamContent) || type == typeof(List<RemoteStreamContent>)
            ? new RemoteStreamContentModelBinder()
            : null;
    }
}

public class RemoteStreamContentModelBinder : IModelBinder
{
    public async Task BindModelAsync(ModelBindingContext bindingContext)
    {
        var request = bindingContext.HttpContext.Request;
        if (!request.HasFormContentType)
        {
            return;
        }
        var form = await request.ReadFormAsync().ConfigureAwait(false);
        var contents = form.Files.GetFiles(bindingContext.ModelName)
            .Select(file => new RemoteStreamContent(file.OpenReadStream(), file.FileName, file.ContentType, file.Length))
            .ToList();
        if (bindingContext.ModelType == typeof(RemoteStreamContent))
        {
            if (contents.Count > 0)
            {
                bindingContext.Result = ModelBindingResult.Success(contents[0]);
            }
            return;
        }
        bindingContext.Result = ModelBindingResult.Success(contents);
    }
}
