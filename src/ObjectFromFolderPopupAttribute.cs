using System;

/// <summary>
/// Editor hint on a GameObject field: offers the assets of a folder with the given file
/// extension in a popup. Nothing reads it at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ObjectFromFolderPopupAttribute : Attribute
{
    public ObjectFromFolderPopupAttribute(string folder, string extension)
    {
    }

    public ObjectFromFolderPopupAttribute(string folder, string extension, bool includeSubfolders)
    {
    }
}
