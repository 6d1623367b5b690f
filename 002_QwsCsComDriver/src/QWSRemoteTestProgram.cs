/*
 * Console test driver that runs the QWS3270 emulator interface end to end. It starts an emulator,
 * connects to session 'a', and works through the session, cursor, field, screen and window calls.
 * It then disconnects, starts a second session, lists the open sessions and closes both. One
 * QWS3270 object carries all the calls, while a single ScreenPosition and a single StatusCode are
 * reused from step to step. Most calls are checked, and a non-Ok code goes through ReportError,
 * whose numeric code becomes the process exit code. Any exception ends the run with UnknownError,
 * and on every path the console waits for Enter before exiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorroTo.Emulation;
using System.Threading;

namespace QwsCsComDriver
{
    class QwsRemoteTestProgram
    {
        /// <summary>
        /// Colours used only for the error banner; ReportError applies them and then resets the
        /// console colours once the banner is written.
        /// </summary>
        static private ConsoleColor errorForeground = ConsoleColor.White;
        static private ConsoleColor errorBackground = ConsoleColor.Red;

        /// <summary>
        /// Prints a banner with the message and the status code, and returns the code as an int.
        /// Callers in Main write "return ReportError(...)", so the failing StatusCode becomes the
        /// process exit code in one step. The finally block in Main still runs after that return,
        /// so the Enter prompt appears on error paths as well.
        /// </summary>
        static private int ReportError(string _msg, StatusCode _code)
        {
            ConsoleColor currentForeground = Console.ForegroundColor;
            ConsoleColor currentBackground = Console.BackgroundColor;

            Console.ForegroundColor = errorForeground;
            Console.BackgroundColor = errorBackground;
            Console.WriteLine();
            Console.WriteLine("**************************************************");
            Console.WriteLine("  Error! Error! Error! Error! Error!");
            Console.WriteLine("  Message:  {0}",_msg);
            Console.WriteLine("  Code:     {0}", _code);
            Console.WriteLine("**************************************************");
            Console.WriteLine();

            // Colours go back to the console defaults here, so any text written after the banner
            // is not red.
            Console.ResetColor();

            // The enum is cast to its underlying integer, so the exit code is the StatusCode's
            // numeric value.
            return (int) _code;

        }
        /// <summary>
        /// Entry point; its int return value is the process exit code. The optional args[0] is the
        /// path of the emulator executable, and the literal on the next lines is used when no
        /// argument is given.
        /// </summary>
        static int Main(string[] args)
        {
            // This status is returned at the end of Main. If an exception is caught, the process
            // exits with UnknownError.
            StatusCode sc = 0;

            // Every test step is inside this try, so an exception from any call is caught below
            // and turned into UnknownError instead of ending the process unhandled.
            try
            {
                Console.WriteLine();
                Console.WriteLine("***********************************************");
                Console.WriteLine();

                //
                // create the local QWS3270plus object (proxy for the remote server actual object, treat this object as if it were the remote object)
                //
                Console.WriteLine("Creating QWS3270 object...");
                // The one object through which all later calls are made; its Application, Session,
                // Cursor, Field, Screen and Window members are used in turn below.
                QWS3270 qws = new QWS3270();
                Console.WriteLine("\tOK.");
                Console.WriteLine();

                //
                // Start the remote QWSPlus emulator
                //
                Console.WriteLine("Testing StartSession method...");
                // The session name is kept because the first application is closed by this name
                // near the end of the run.
                string sessionName = "JGS Server";
                string filespec = args.Length > 0 ? args[0] : "c:\\program files\\qws3270 plus\\qws3270p.exe";

                // StartSession must succeed before anything else, because every later step talks
                // to the session it creates.
                sc = qws.Application.StartSession(filespec, sessionName);
                Console.WriteLine("StartSession status code: {0}.", sc);

                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error starting application.", sc);
                }
                Console.WriteLine("\tOK.");
                // Waits one second after the start before attempting Connect.
                Thread.Sleep(1000);
                Console.WriteLine();

                //
                // Connect to the session
                //
                Console.WriteLine("Testing Connect method...");
                // 'a' is the short session ID used for Connect and for the position and size
                // conversions below. It is reused as the in/out ID for the second session started
                // later.
                char sessionID = 'a';
                sc = qws.Session.Connect(sessionID);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error connecting to session.", sc);
                }
                Console.WriteLine("\tOK.");
                Console.WriteLine();

                //
                // Wait until an update has occurred
                //
                Console.WriteLine("Testing WaitForUpdate method...");
                // The codes here do not follow the usual pattern: Ok means the 2-unit wait ran out
                // with no update, and PresentationSpaceChanged means an update arrived. Both
                // outcomes count as passing; any other code ends the run.
                sc = qws.Session.WaitForUpdate(sessionID, 2);
                if (sc == StatusCode.Ok)
                {
                    Console.WriteLine("Wait time has expired, no update.");
                }
                else if (sc == StatusCode.PresentationSpaceChanged)
                {
                    Console.WriteLine("Presentation space has changed.");
                }
                else
                {
                    return ReportError("Error waiting for update.", sc);
                }

                Console.WriteLine();
                Console.WriteLine("Testing WaitForKeyboardUnlocked method...");
                // Waits until the keyboard is unlocked before the test check and before keys are
                // sent.
                sc = qws.Session.WaitForKeyboardUnlocked();
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error WaitForKeyboardUnlocked.", sc);
                }
                Console.WriteLine("\tOK.");

                Console.WriteLine();
                Console.WriteLine("Testing TestForKeyboardUnlocked method...");
                sc = qws.Session.TestForKeyboardUnlocked();
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error keyboard test.", sc);
                }
                Console.WriteLine("Keyboard unlocked and ready for input.");

                Console.WriteLine();
                Console.WriteLine("Testing SendKeys method...");
                // Sends the key string as given; success only means the call was accepted.
                sc = qws.Session.SendKeys("@E");
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error sending keys.", sc);
                }
                Console.WriteLine("\tOK.");

                // Waits for the keyboard to unlock again after the keys, so the cursor and field
                // calls that follow run against an unlocked session.
                sc = qws.Session.WaitForKeyboardUnlocked();
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error WaitForKeyboardUnlocked.", sc);
                }
                Console.WriteLine("\tOK.");

                //
                // Cursor methods
                //
                Console.WriteLine();
                Console.WriteLine("Testing Cursor Get method...");

                // The initial 1/1 is overwritten, because Get fills sp through its out parameter.
                ScreenPosition sp = new ScreenPosition(1, 1);

                sc = qws.Cursor.Get(out sp);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting cursor position.", sc);
                }
                Console.WriteLine("Cursor position: {0}/{1}", sp.Row, sp.Column);

                Console.WriteLine();
                Console.WriteLine("Testing Cursor Set method...");

                // The original cursor row and column are saved so they can be restored after the
                // test move to 11/44.
                int oldRow = sp.Row;
                int oldCol = sp.Column;

                sp.Row = 11;
                sp.Column = 44;

                Console.WriteLine("Setting cursor position to {0}/{1}...", sp.Row, sp.Column);
                sc = qws.Cursor.Set(sp);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting cursor position.", sc);
                }
                Console.WriteLine("\tOK.");

                Console.WriteLine("Getting cursor position...");
                // Reading the cursor back after Set lets the output show whether 11/44 actually
                // took effect.
                sc = qws.Cursor.Get(out sp);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting cursor position.", sc);
                }
                Console.WriteLine("Cursor position: {0}/{1}", sp.Row, sp.Column);

                sp.Row = oldRow;
                sp.Column = oldCol;
                Console.WriteLine("Reset cursor position to {0}/{1}...", sp.Row, sp.Column);
                // Restores the cursor to where it was before the test, so later steps start from
                // the session's own cursor position.
                sc = qws.Cursor.Set(sp);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting cursor position.", sc);
                }
                Console.WriteLine("\tOK.");

                //
                // Field methods
                //
                Console.WriteLine();
                Console.WriteLine("Testing Field methods...");

                Console.WriteLine();
                Console.WriteLine("Testing GetPosition method...");
                Console.WriteLine("Querying field at {0}/{1} ...", sp.Row, sp.Column);
                // sp still holds the restored cursor position here. GetPosition replaces it
                // through ref with the position of the field that contains that point, and the
                // field tests below start from there.
                sc = qws.Field.GetPosition(ref sp);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field position.", sc);
                }
                Console.WriteLine("Field position: {0}/{1}", sp.Row, sp.Column);

                Console.WriteLine();
                Console.WriteLine("Testing GetLength method...");

                int length = 0;

                // The length is measured from the field position that GetPosition just returned.
                // The output text reports it as excluding the attribute byte.
                sc = qws.Field.GetLength(sp, ref length);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field length.",sc);
                }
                Console.WriteLine("Field length (w/o attribute byte): {0}", length);

                Console.WriteLine();
                Console.WriteLine("Testing GetNextPosition method...");

                int position;

                position = 1;
                // Round-trip check: a linear position is converted to row/column and back.
                // Position 1 is tried first, then 1920 at the other end, and each should come back
                // unchanged.
                sp = qws.PositionToCursor(sessionID, position);
                Console.WriteLine("**********************************************");
                Console.WriteLine("Position {0} to cursor: {1}/{2}.", position, sp.Row, sp.Column);
                // Unlike most calls here, this conversion returns a bool instead of a StatusCode,
                // so a failed conversion is printed and the run continues.
                if( qws.RowColumnToPosition(sp.Row, sp.Column, sessionID, out position))
                {
                    Console.WriteLine("Cursor {0}/{1} to position: {2}.", sp.Row, sp.Column, position);
                }
                else
                {
                    Console.WriteLine("Cursor to position failed.");
                }
                Console.WriteLine("**********************************************");
                position = 1920;
                sp = qws.PositionToCursor(sessionID, position);
                Console.WriteLine("Position {0} to cursor: {1}/{2}.", position, sp.Row, sp.Column);
                if (qws.RowColumnToPosition(sp.Row, sp.Column, sessionID, out position))
                {
                    Console.WriteLine("Cursor {0}/{1} to position: {2}.", sp.Row, sp.Column, position);
                }
                else
                {
                    Console.WriteLine("Cursor to position failed.");
                }

                position = 1;
                Console.WriteLine("**********************************************");
                sp = qws.PositionToCursor(sessionID, position);
                Console.WriteLine("Position {0} converted to cursor: {1}/{2}", position, sp.Row, sp.Column);
                // Starting from position 1, sp moves through ref to the first unprotected field at
                // or after that point.
                sc = qws.Field.GetNextPosition(ref sp, FieldType.Unprotected);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting next unprotected field.",sc);
                }
                // The bool result is not checked here; only the out position is used, for
                // printing.
                qws.RowColumnToPosition(sp.Row, sp.Column, sessionID, out position);
                Console.WriteLine("Unprotected field at {0} ({1}/{2})", position, sp.Row, sp.Column);

                Console.WriteLine();
                Console.WriteLine("Getting all fields...");
                int row, col;

                // GetSessionSize reports failure only as false, with no status code, so the error
                // is reported as UnknownError.
                if (!qws.GetSessionSize(sessionID, out row, out col))
                {
                    return ReportError("Error getting session size.",StatusCode.UnknownError);
                }
                int screenSize;
                // The number of positions on the screen, for example 24 rows × 80 columns = 1920.
                // It bounds the length walk below.
                screenSize = row * col;
                Console.WriteLine("Screen size: {0}, rows: {1}, cols: {2}", screenSize, row, col);

                sp.Row = 1;
                sp.Column = 1;

                int lastPosition = 0;
                position = 1;
                // Lists every field by asking for the next field from one past the last one found.
                // The loop keeps going only while the returned position is beyond the last one.
                // For example, fields at 1, 81 and 161 are printed in turn; if the next search
                // returns 161 or an earlier position, nothing is printed and the loop ends.
                while (position > lastPosition)
                {
                    sp = qws.PositionToCursor(sessionID, position);
                    sc = qws.Field.GetNextPosition(ref sp, FieldType.DontCare);
                    if (sc != StatusCode.Ok)
                    {
                        return ReportError("Error getting field position.",sc);
                    }
                    qws.RowColumnToPosition(sp.Row, sp.Column, sessionID, out position);
                    if (position > lastPosition)
                    {
                        Console.WriteLine("Field position at {0}/{1}", sp.Row, sp.Column);
                        // lastPosition takes the found position, and position moves one past it,
                        // so the next search cannot return the same field again.
                        lastPosition = position++;
                    }
                }

                sp.Row = 1;
                sp.Column = 1;

                position = 1;
                // Walks the screen field by field using the length calls alone, and ends once
                // position reaches screenSize.
                while (position < screenSize)
                {
                    sp = qws.PositionToCursor(sessionID, position);
                    sc = qws.Field.GetNextLength(sp, ref length, FieldType.DontCare);
                    if (sc != StatusCode.Ok)
                    {
                        return ReportError("Error getting field length.",sc);
                    }
                    Console.WriteLine("Length of field at {0}/{1}: {2}",sp.Row,sp.Column,length);
                    // Adds one for the attribute byte that the reported length leaves out. A field
                    // of length 79 starting at position 1, for example, moves the walk to position
                    // 81. A length of 0 still advances by one, so the loop always makes progress.
                    position += (UInt16)length + 1;
                }
                Console.WriteLine("\tOK.");

                Console.WriteLine();
                Console.WriteLine("Testing GetText method...");
                string text = string.Empty;

                sp.Row = 1;
                sp.Column = 1;

                // Searching from 1/1 with DontCare moves sp to the first field of any kind, and
                // its length and text are then read from that same position.
                sc = qws.Field.GetNextPosition(ref sp, FieldType.DontCare);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field position.",sc);
                }
                sc = qws.Field.GetLength(sp, ref length);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field length.",sc);
                }
                // The length just read is passed as the number of characters to fetch, so the
                // whole field is returned.
                sc = qws.Field.GetText(sp, ref text, length); 
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field text.",sc);
                }
                Console.WriteLine("Field at {0}/{1}: Length {2}, Text:", sp.Row, sp.Column, length);
                Console.WriteLine(text);

                Console.WriteLine();
                Console.WriteLine("Testing SetText method...");

                sp.Row = 1;
                sp.Column = 1;
                // This time the search is limited to unprotected fields, since SetText writes into
                // the field.
                sc = qws.Field.GetNextPosition(ref sp, FieldType.Unprotected);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field position.",sc);
                }
                sc = qws.Field.GetLength(sp, ref length);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting field length.",sc);
                }
                // The string of '9's is exactly the field's length, so it fills the field without
                // running past it.
                text = new string('9', length);
            
                sc = qws.Field.SetText(sp, text);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting field text.",sc);
                }
                Console.WriteLine("Text set at {0}/{1} ({2} chars) to \"{3}\"", sp.Row, sp.Column, length, text);
                Console.WriteLine("\tOK");

                Console.WriteLine();
                Console.WriteLine("Testing Search method...");

                sp.Row = 1;
                sp.Column = 1;
                text = "Jane Sample";
                sc = qws.Field.Search(ref sp, text);
                // Debug.Assert runs only in builds that define DEBUG. In other builds the result
                // of this first search, from 1/1, is not checked at all.
                System.Diagnostics.Debug.Assert(sc == StatusCode.Ok, "Search text was expected to be found.");

                // A second search for the same text starts at row 10. Its result is checked, and
                // sp then holds where the text was found.
                sp.Row = 10;
                sp.Column = 1;
                sc = qws.Field.Search(ref sp, text);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error searching field.",sc);
                }
                Console.WriteLine("Text \"{0}\" found at {1}/{2}",text, sp.Row, sp.Column);
                Console.WriteLine("\tOK");

                Console.WriteLine();
                Console.WriteLine("Testing Attribute method...");

                byte attribute;

                sp.Row = 1;
                sp.Column = 1;
                lastPosition = 0;
                position = 1;
                // The same walk over all fields as above, but this time each field's attribute
                // byte is read and printed.
                while (position > lastPosition)
                {
                    sp = qws.PositionToCursor(sessionID, position);
                    sc = qws.Field.GetNextPosition(ref sp, FieldType.DontCare);
                    if (sc != StatusCode.Ok)
                    {
                        return ReportError("Error getting field position.",sc);
                    }
                    qws.RowColumnToPosition(sp.Row, sp.Column, sessionID, out position);
                    if (position > lastPosition)
                    {
                        // The byte is set to a fixed value before each call because Attribute
                        // takes it by ref. The printed value is whatever the variable holds once
                        // the call has returned Ok.
                        attribute = 0xcd;
                        sc = qws.Field.Attribute(sp, ref attribute);
                        if (sc != StatusCode.Ok)
                        {
                            return ReportError("Error getting field attribute.",sc);
                        }
                        Console.WriteLine("Field attribute at {0}/{1}: 0x{2,2:X}", sp.Row, sp.Column, attribute);
                        // As in the first walk, the search moves past the field just handled so it
                        // is not returned again.
                        lastPosition = position++;
                    }
                }
                Console.WriteLine("\tOK");

                Console.WriteLine();
                Console.WriteLine("Testing Screen object...");
                Console.WriteLine();
                Console.WriteLine("Testing GetScreen...");
                string screen = string.Empty;

                // The screen text is returned through ref, and its length is printed alongside it.
                sc = qws.Screen.GetScreen(ref screen);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting screen contents.",sc);
                }
                Console.WriteLine("Screen contents ({0} bytes):",screen.Length);
                Console.WriteLine(screen);

                Console.WriteLine();
                Console.WriteLine("Testing GetScreenWithAttribs method...");
                byte[] screenBytes=null;

                // Fills screenBytes through out; it is only dereferenced after an Ok status.
                sc = qws.Screen.GetScreenWithAttribs(out screenBytes);
                if( sc != StatusCode.Ok )
                {
                    return ReportError("Error getting screen with attributes.",sc);
                }

                Console.WriteLine("Screen contents ({0} bytes):", screenBytes.Length);
                int columnCounter = 0;
                // Hex dump, 26 bytes per line. For 1920 bytes that gives 73 full lines (1898
                // bytes) and one line of 22.
                foreach (byte octet in screenBytes)
                {
                    Console.Write("{0,2:X2} ", octet);
                    if ((++columnCounter % 26) == 0)
                    {
                        Console.WriteLine();
                        // Resetting the counter keeps it between 0 and 26, so the modulo test
                        // stays correct however many bytes there are.
                        columnCounter = 0;
                    }
                }
                Console.WriteLine();
                Console.WriteLine("Testing GetString method...");
                string retText = string.Empty;

                sp.Row = 3;
                sp.Column = 35;
                
                // Reads 9 characters starting at row 3, column 35, into retText.
                sc = qws.Screen.GetString(sp.Row, sp.Column, ref retText, 9);
                if (sc!=StatusCode.Ok)
                {
                    return ReportError("Error in GetString.",sc);
                }
                Console.WriteLine("GetString: {0}", retText);

                Console.WriteLine();
                Console.WriteLine("Testing SetString method...");
                sp.Row = 1;
                sp.Column = 1;
                // Finds the first unprotected field from 1/1, so that SetString writes into an
                // input field.
                sc = qws.Field.GetNextPosition(ref sp, FieldType.Unprotected);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error GetNextPosition.",sc);
                }
                // The write starts at the field's first position, which GetNextPosition returned,
                // and the text of '8's is sized to the field's length.
                sc = qws.Field.GetLength(sp, ref length);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error GetLength.",sc);
                }
                text = new string('8', length);

                // Unlike Field.SetText, this write is addressed by row and column, though the
                // position is still the field start found above.
                sc = qws.Screen.SetString(sp.Row, sp.Column, text);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error SetString.",sc);
                }
                Console.WriteLine("SetString method OK, wrote '{0}' to {1}/{2}.", text, sp.Row, sp.Column);

                Console.WriteLine();
                Console.WriteLine("Testing screen search method...");

                sp.Row = 1;
                sp.Column = 1;
                string searchString = "Query";
                int srow = 1;
                int scol = 1;
                // srow and scol are in/out: they give the search start and come back holding where
                // the text was found.
                sc = qws.Screen.Search(ref srow, ref scol, searchString);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error searching screen.",sc);
                }
                Console.WriteLine("String '{2}' found at {0}/{1}.",srow,scol,searchString);
                srow = 1;
                scol = 1;
                searchString = "Easter";
                // The start is reset to 1/1 for a second search. Its status is printed instead of
                // checked, so a not-found result does not end the run.
                sc = qws.Screen.Search(ref srow,ref scol,searchString);
                Console.WriteLine("Search for '{0}' returned '{1}'.",searchString,sc);
                Console.WriteLine();

                Console.WriteLine("Testing GetScreenSize method...");
                // Overwrites row and col, which held the values from GetSessionSize, with the
                // sizes reported by the Screen object.
                sc = qws.Screen.GetScreenSize(ref row, ref col);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error retrieving screen size.",sc);
                }
                Console.WriteLine("Screen size reported: {0} rows, {1} columns.", row, col);

                Console.WriteLine();
                Console.WriteLine("Window object tests...");
                Console.WriteLine();
                Console.WriteLine("Testing GetCoordinates method...");
                // coords starts from the Window property and is then filled by GetCoordinates. It
                // keeps the original geometry so the window can be restored after the test move.
                WindowCoordinates coords = qws.Window.Coordinates;
                
                sc = qws.Window.GetCoordinates(sessionID, ref coords);
                if( sc != StatusCode.Ok)
                {
                    return ReportError("Error retrieving window coordinates.",sc);
                }

                Console.WriteLine("Window coords: X = {0}, y = {1}, width = {2}, height = {3}.",
                    coords.X,coords.Y,coords.Cx,coords.Cy);

                Console.WriteLine();
                Console.WriteLine("Testing SetCoordinates method...");
                WindowCoordinates newCoords = new WindowCoordinates();
                newCoords.X = 100;
                newCoords.Y = 50;
                newCoords.Cx = 900;
                newCoords.Cy = 550;
                
                // Moves and resizes the window to fixed test values; the next call puts back the
                // geometry saved in coords.
                sc = qws.Window.SetCoordinates(sessionID, newCoords);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting window coordinates.",sc);
                }
                Console.WriteLine("Set window coordinates ({0}).", sc);
                Console.WriteLine("Restoring window position...");

                sc = qws.Window.SetCoordinates(sessionID, coords);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting window coordinates.",sc);
                }

                Console.WriteLine();
                Console.WriteLine("Testing SetName method...");
                
                sc = qws.Window.SetName(sessionID, "Window Title Test");
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting window title.",sc);
                }

                Console.WriteLine();
                Console.WriteLine("Testing GetStatus method...");
                // status keeps the window's state from before SetStatus. Its width and height are
                // the targets of the resize loop below.
                WindowStatus status =  qws.Window.Status;
                sc = qws.Window.GetStatus(sessionID, ref status);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error getting window status.",sc);
                }
                Console.WriteLine("Window status:");
                Console.WriteLine("  Coordinates: X: {0}, y: {1}, Cx: {2}, Cy: {3}",
                    status.Coordinates.X,status.Coordinates.Y,status.Coordinates.Cx,status.Coordinates.Cy);
                Console.WriteLine("       Status: {0}",status.Status);

                Console.WriteLine();
                Console.WriteLine("Testing SetStatus method...");
                // A new status with a fixed 400×400 size, brought to the front and restored.
                WindowStatus wsStatus = new WindowStatus();
                wsStatus.Coordinates.X = 50;
                wsStatus.Coordinates.Y = 100;
                wsStatus.Coordinates.Cx = 400;
                wsStatus.Coordinates.Cy = 400;
                wsStatus.Order = ZOrder.Front;
                wsStatus.Status = WinStat.Restore;

                sc = qws.Window.SetStatus(sessionID, wsStatus);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error setting window status.",sc);
                }

                Thread.Sleep(1000);
                // Only X and Y go straight back to their saved values; width and height are
                // brought back gradually by the loop.
                wsStatus.Coordinates.X = status.Coordinates.X;
                wsStatus.Coordinates.Y = status.Coordinates.Y;

                // Grows width and height in steps of 5 until each is at least its saved value. The
                // loop does not run if both saved sizes are already at or below 400. For example,
                // a saved width of 902 ends at 905, because 400 + 5 × 101 = 905, so a side can end
                // up to 4 larger than saved.
                while ((wsStatus.Coordinates.Cx < status.Coordinates.Cx) || (wsStatus.Coordinates.Cy < status.Coordinates.Cy))
                {
                    if (wsStatus.Coordinates.Cx < status.Coordinates.Cx)
                    {
                        wsStatus.Coordinates.Cx += 5;
                    }
                    if (wsStatus.Coordinates.Cy < status.Coordinates.Cy)
                    {
                        wsStatus.Coordinates.Cy += 5;
                    }
                    // The status from each step inside the loop is not checked.
                    qws.Window.SetStatus(sessionID, wsStatus);
                }

                Console.WriteLine();
                Console.WriteLine("Disconnecting from session {0}...",sessionID);

                // Ends the connection to session 'a'. The emulator started earlier stays open and
                // is closed by name at the end.
                sc = qws.Session.Disconnect();
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error disconnecting.",sc);
                }

                Console.WriteLine("Disconnect OK.");
                Console.WriteLine("Foreground session: {0}", qws.ForegroundSession);
                Console.WriteLine();
                //
                // Disconnected so put up a new session
                //
                Console.WriteLine("Testing Start method...");
                string host = "tn3270.example";
                sessionID = 'a';
                int port = 23;
                string type = "IBM-3278-2-E";
                string options = string.Empty;

                // sessionID is passed by ref, so Start can replace 'a' with the ID of the session
                // it opens. That value is later used to close the application by ID.
                sc = qws.Application.Start(filespec, host, ref sessionID, port, type, options);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error starting application by ID ({0})...",sc);
                }
                Thread.Sleep(1000);
                Console.WriteLine("Foreground session: {0}", qws.ForegroundSession);

                Console.WriteLine();
                Console.WriteLine("Testing GetSession method...");
                string sessionInfo = string.Empty;
                int numberOfSessions = 0;
                // Returns all sessions as one string of 12-character records. For each session,
                // the loop below reads the ID at offset 0, a type flag at 9, and the
                // presentation-space size as a low/high pair at 10 and 11.
                sc = qws.Application.GetSessions(ref sessionInfo, out numberOfSessions);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error retrieving session information.",sc);
                }
                Console.WriteLine("Session information ({0} sessions):", numberOfSessions);
                for (int i = 0; i < numberOfSessions; ++i)
                {
                    Console.WriteLine("  Session {0}:", i + 1);
                    Console.WriteLine("{0,15} = {1}", "ID", sessionInfo[i * 12 + 0]);
                    Console.WriteLine("{0,15} = {1}", "Type", sessionInfo[i * 12 + 9] == 'H' ? "Host" : "PC");
                    // The two characters at offsets 10 and 11 form the size, low part first. For
                    // example, 0x80 at 10 and 0x07 at 11 give (7 << 8) + 128 = 1920.
                    Console.WriteLine("{0,15} = {1}", "PS Size", (sessionInfo[i * 12 + 11] << 8) + sessionInfo[i * 12 + 10]);
                    Console.WriteLine();
                }

                // The same session data as parsed objects; a null list is skipped.
                List<ISessionInfo> si = qws.Application.GetSessions();
                if(si != null)
                {
                    Console.WriteLine("***************************************");
                    Console.WriteLine("Number of sessions: {0}", si.Count);
                    Console.WriteLine("***************************************");
                    foreach (var sessioninfo in si)
                    {
                        Console.WriteLine("Session {0}, size {1}", sessioninfo.ID, sessioninfo.ScreenSize);
                    }
                }

                // A third form of the same information, read through the SessionsInfoCollection
                // property.
                ISessionInfoCollection sis = qws.Application.SessionsInfoCollection;
                Console.WriteLine();
                Console.WriteLine("***************************************");
                Console.WriteLine("Number of sessions: {0}", sis.Count);
                Console.WriteLine("***************************************");
                foreach (ISessionInfo sessionInfo1 in sis)
                {
                    Console.WriteLine("Session {0}, size {1}", sessionInfo1.ID, sessionInfo1.ScreenSize);
                }

                Console.WriteLine();
                Console.WriteLine("Testing Close methods...");
                Console.WriteLine("Closing application by session name ({0})...",sessionName);
                // Closes the first application by the session name given to StartSession, and then
                // the second one by the ID that Start returned.
                sc = qws.Application.Close(sessionName);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error closing application by session name.", sc);
                }
                Console.WriteLine("Closing application by ID ({0})...", sessionID);
                sc = qws.Application.Close(sessionID);
                if (sc != StatusCode.Ok)
                {
                    return ReportError("Error closing application by ID.", sc);
                }

                Console.WriteLine();
                Console.WriteLine("All tests completed successfully.");

            }
            catch (Exception e)
            {
                // Any exception ends the test sequence at that point; its message is printed and
                // the exit code is UnknownError.
                Console.WriteLine(e.Message);
                sc = StatusCode.UnknownError;
            }
            finally
            {
                // Runs on every path, including the early returns through ReportError, so the
                // console stays open until Enter is pressed.
                Console.WriteLine("\r\nPress <ENTER> to exit program...");
                Console.ReadLine();
            }
            // Reached after the full sequence or after an exception; sc is Ok after a complete run
            // and UnknownError after an exception.
            return (int)sc;
        }
    }
}
