using System;
using TORLATIA.Net.JsonBase;
namespace TORLATIA.Net.CSGFNet
{
    public interface IGFNetEventHandler
    {
        void EventReceived(Json data);

        Json RequestReceived(Json data);

        void ExceptionOccurred(Exception e);

        void ConnectionClosed();
    }
}
