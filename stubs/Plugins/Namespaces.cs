// Stands in for the plug-ins ArabicSupport, SocketIO, MiniJSON and Boomlagoon.JSON: the game names them in using lines only.
namespace ArabicSupport { }
namespace SocketIO { }
namespace MiniJSON { }
namespace Boomlagoon.JSON { }
