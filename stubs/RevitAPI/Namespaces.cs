// Stand-in for Revit's RevitAPI.dll: anchors for namespaces the add-in imports without using a type from them
// (a using directive needs at least one type of the namespace in a referenced assembly).
// Written for this project; not Autodesk code.
namespace Autodesk.Revit.DB.Mechanical
{
    internal static class NamespaceAnchor
    {
    }
}
