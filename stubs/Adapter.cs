// Stand-in for the adapter's own assemblies, which are not part of this installer: built as both
// IS.BizTalk.Adapters.NullAdapter.dll and IS.BizTalk.Adapters.NullAdapterMgmt.dll.
namespace IS.BizTalk.Adapters
{
    public class NullAdapter
    {
    }
}
