// Namespaces named in usings whose members are not part of this SDK build.
namespace Belrinor.Hub.Sdk.Common.Log { }
namespace Belrinor.Hub.Sdk.Api.Helpers { }
