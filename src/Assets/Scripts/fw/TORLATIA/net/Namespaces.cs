// Named only in using lines; no type from them is used.
namespace TORLATIA.Net.LitJson
{
}

namespace TORLATIA.Net.HTTPBase
{
}
