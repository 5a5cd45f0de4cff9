/*
 * Derived descriptors pass type, name and extension through, with the last base argument always
 * false.
 */
namespace TelneVo.Setup;


internal abstract class NonWelrevexDataFileDescriptor : DataFileDescriptor
{
    protected NonWelrevexDataFileDescriptor(string type, string name,string fileext) : base(type, name, fileext, false) { }
}
