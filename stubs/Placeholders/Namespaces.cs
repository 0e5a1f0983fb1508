// Stands in for vendor namespaces that the code imports but takes nothing from (one placeholder type each).
namespace DeltaDNA.messaging.util { internal static class Placeholder { } }

namespace Rackspace.Collections.Immutable { internal static class Placeholder { } }

namespace data.types { internal static class Placeholder { } }

namespace Newtonsoft.Json { internal static class Placeholder { } }

namespace Utils { public static class RectExts { } }
