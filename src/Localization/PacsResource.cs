namespace Melteria.Pacs.Localization;

/// <summary>The program's texts; PacsResource.resx beside it holds them in English.</summary>
public class PacsResource
{
}
