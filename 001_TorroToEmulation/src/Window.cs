/*
 * Gives COM clients control of the emulator window for a session. Each method turns the session
 * argument into a byte with Utility.GetByte, throws InvalidOleVariantTypeException if it cannot,
 * and passes the call to SHllapi.Hllapi. The struct-based overloads are hidden from COM, while the
 * int-based ones copy their arguments into, or results out of, the shared coordinates and
 * windowStatus fields and go through those overloads. Because those fields are the objects
 * returned by Coordinates and Status, each int-based call changes what those properties show
 * afterwards.
 */
namespace TorroTo.Emulation {
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class Window: IWindow {
        WindowCoordinates coordinates = new WindowCoordinates();
        WindowStatus windowStatus = new WindowStatus();

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create instances.
        /// </summary>
        internal Window() { }

        public WindowCoordinates Coordinates { get { return coordinates; } }
        public WindowStatus Status { get { return windowStatus; } }

        [ComVisible(false)]
        public StatusCode SetStatus(object sessionID, WindowStatus status) {
            byte session;

            if (!Utility.GetByte(sessionID, out session)) 
                throw new InvalidOleVariantTypeException("Session ID is of invalid type.");

            return SHllapi.Hllapi.SetStatus((byte)session, status);
        }

        /// <summary>
        /// Each int is cast to ushort without a range check, so -1 becomes 65535 and 70000 becomes
        /// 4464; status and zorder are cast straight to the enums.
        /// </summary>
        public StatusCode SetStatus(object sessionID, int status, int x, int y, int width, int height, int zorder) {
            
            windowStatus.Coordinates.X = (ushort)x;
            windowStatus.Coordinates.Y = (ushort)y;
            windowStatus.Coordinates.Cx = (ushort)width;
            windowStatus.Coordinates.Cy = (ushort)height;
            windowStatus.Order = (ZOrder) zorder;
            windowStatus.Status  = (WinStat) status;
            
            return SetStatus(sessionID, windowStatus);
        } // SetStatus()

        [ComVisible(false)]
        public StatusCode GetStatus(object sessionID, ref WindowStatus status) {
            byte session;

            if (!Utility.GetByte(sessionID, out session)) 
                throw new InvalidOleVariantTypeException("Session ID is of invalid type.");

            return SHllapi.Hllapi.GetStatus(session, ref status);
        }

        public StatusCode GetStatus(object sessionID, ref int status, ref int x, ref int y, ref int width, ref int height, ref int zorder) {
            // Reads into the shared windowStatus; the ref arguments are written only when the
            // status is Ok, and otherwise keep the values the caller passed.
            StatusCode ret = GetStatus(sessionID, ref windowStatus);

            if(ret == StatusCode.Ok) {
                status = (int)windowStatus.Status;
                x = (int)windowStatus.Coordinates.X;
                y = (int)windowStatus.Coordinates.Y;
                width = (int)windowStatus.Coordinates.Cx;
                height = (int)windowStatus.Coordinates.Cy;
                zorder = (int)windowStatus.Order;
            }
            
            return ret;
        } // GetStatus()

        public StatusCode SetName(object sessionID, string title) {
            byte session;

            if (!Utility.GetByte(sessionID, out session))
                throw new InvalidOleVariantTypeException("Session ID is of invalid type.");

            return SHllapi.Hllapi.SetWindowTitle(session, title);
        } // SetName()

        [ComVisible(false)]
        public StatusCode GetCoordinates(object sessionID, ref WindowCoordinates windowCoordinates) {
            byte session;

            if (!Utility.GetByte(sessionID, out session))
                throw new InvalidOleVariantTypeException("Session ID is of invalid type.");

            return SHllapi.Hllapi.GetCoordinates(session, ref windowCoordinates);
        } // GetCoordinates()

        public StatusCode GetCoordinates(object sessionID, ref int x, ref int y, ref int cx, ref int cy) {
            // Reads into the shared coordinates field, so Coordinates shows this call's result;
            // the four ref arguments are set only on Ok.
            StatusCode ret = GetCoordinates(sessionID, ref coordinates);
            
            if(ret == StatusCode.Ok) {
                x = coordinates.X;
                y = coordinates.Y;
                cx = coordinates.Cx;
                cy = coordinates.Cy;
            }
            
            return ret;
        } // GetCoordinates()

        [ComVisible(false)]
        public StatusCode SetCoordinates(object sessionID, WindowCoordinates windowCoordinates) {
            byte session;

            if (!Utility.GetByte(sessionID, out session))
                throw new InvalidOleVariantTypeException("Session ID is of invalid type.");

            return SHllapi.Hllapi.SetCoordinates(session, windowCoordinates);
        } // SetCoordinates()

        /// <summary>
        /// Uses the same unchecked ushort casts as the int-based SetStatus, and sends the shared
        /// coordinates object itself.
        /// </summary>
        public StatusCode SetCoordinates(object sessionID, int x, int y, int cx, int cy) {
            coordinates.X = (ushort) x;
            coordinates.Y = (ushort) y;
            coordinates.Cx = (ushort) cx;
            coordinates.Cy = (ushort) cy;
            
            return SetCoordinates(sessionID, coordinates);
        } // SetCoordinates()
    } // Window()
} // namespace TorroTo.Emulation
