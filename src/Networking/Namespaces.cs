// Former homes of the REST data classes, which are now global; files still name them in usings.
namespace Networking.Schemas
{
}

namespace Networking.RestResponses
{
}
