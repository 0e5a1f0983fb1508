// Stands in for vendor namespaces that the code imports but takes nothing from (one placeholder type each).
namespace Rackspace.Collections.Immutable { internal static class Placeholder { } }

namespace data.types { internal static class Placeholder { } }
