// Namespaces that the game's files import but use nothing of: one type each so that the imports resolve.
namespace HutongGames { internal static class Namespace { } }
namespace Stores { internal static class Namespace { } }
namespace MiniJSON { internal static class Namespace { } }
namespace Facebook.MiniJSON { internal static class Namespace { } }
namespace Facebook.Unity.Canvas { internal static class Namespace { } }
namespace Facebook.Unity.Mobile.Android { internal static class Namespace { } }
namespace Facebook.Unity.Mobile.IOS { internal static class Namespace { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class Namespace { } }
namespace UnityEngine.Experimental.Director { internal static class Namespace { } }
namespace UnityEngine.EventSystems { internal static class Namespace { } }
namespace UnityEngine.Purchasing { internal static class Namespace { } }
namespace DG.Tweening.Plugins.Options { internal static class Namespace { } }
namespace ArabicSupport { internal static class Namespace { } }
