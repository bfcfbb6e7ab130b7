/*
 * A PascalABC.NET-style console game drawn with the CRT unit: the player steers a two-cell marker
 * inside a walled field while rows of '0' obstacles scroll down from the top. Main first sets up
 * the runtime and the obstacle grid `m`, then hands control to PlayGame. PlayGame runs a fixed
 * sequence: an animated splash and loading bar, a menu shown after Enter, then the frame loop,
 * then a game-over screen. The screen routines only draw at the coordinates they receive. All game
 * state lives in static fields shared between PlayGame and ramka, so their order of use matters.
 */
using System;
using CRT;
using System.Runtime.CompilerServices;
using PABCSystem;
using ELBEREN;
using static PABCSystem.PABCSystem;
namespace ELBEREN
{
	/// <summary>
	/// Holds every piece of game state as static fields; nothing is instantiated, so a second call
	/// to PlayGame would start from whatever values the previous run left behind.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// These constants double as screen coordinates and loop bounds: w is the obstacle column
		/// count and a menu x position, h the grid row count, n the slide distance, the random
		/// range, the loading-bar delay and the right movement limit, and y the window height.
		/// </summary>
		public const int w = 55;
		public const int h = 60;
		public const int n = 100;
		public const int x = 75;
		public const int y = 80;
		/// <summary>
		/// Holds the last key read on the splash, menu and game-over screens; '\r' (Enter) is the
		/// only value that is acted on.
		/// </summary>
		public static char key;
		public static char k;
		public static char k1;
		/// <summary>
		/// Set to 1 only when Enter is pressed on the menu screen; the frame loop runs only in that
		/// case.
		/// </summary>
		public static int new_game;
		/// <summary>
		/// Incremented once per frame, so the displayed score equals the number of frames survived.
		/// </summary>
		public static int count;
		/// <summary>
		/// Counts hits; the frame loop keeps running until this field equals 4.
		/// </summary>
		public static int game_over;
		public static int live;
		public static int count1;
		public static int u;
		public static int menu;
		/// <summary>
		/// Obstacle grid indexed as m[j].NullBasedArray[i], with column j in 1..w and row i in
		/// 0..h-1; row 0 is refilled at random each frame.
		/// </summary>
		public static Tarray m;
		public static int i;
		public static int j;
		/// <summary>
		/// Top-left cell of the player marker, which spans (x1, y1) and (x1, y1+1); the movement
		/// code keeps x1 within 41..100 and y1 within 11..70.
		/// </summary>
		public static int x1;
		public static int y1;
		/// <summary>
		/// Current row of the side-wall cursor used by ramka; it persists between frames and wraps
		/// back to 10.
		/// </summary>
		public static int y2;
		public static int i1;
		public static int v;
		public static int stop;
		/// <summary>
		/// Guard so that the runtime setup in AssignStandardTextFiles runs at most once.
		/// </summary>
		public static bool ac;
		
		/// <summary>
		/// The setup order matters: runtime configuration comes first, then the grid `m` is created
		/// before PlayGame indexes it.
		/// </summary>
		public static void Main()
		{
			AssignStandardTextFiles();
			InitBasedArrays();
			
PlayGame();
PABCSystem_implementation______.PABCSystem_implementation______.bi();
		}

        /// <summary>
        /// Prints the new-game label and its Enter prompt on two consecutive rows starting at (xi,
        /// yi).
        /// </summary>
        public static void Text1(int xi, int yi)
        {
            CRT.CRT.GotoXY(xi, yi); Writeln("<<NEW GAME>>", ' ', '-');
            CRT.CRT.GotoXY(xi, yi + 1); Writeln("Нажмите ENTER");
        }

        public static void Text2(int xl, int yl)
        {
            CRT.CRT.GotoXY(xl, yl); Writeln("<<EXIT>>", ' ', '-');
            CRT.CRT.GotoXY(xl, yl + 1); Writeln("Нажмите ESC");
        }

        /// <summary>
        /// Draws a six-row box with a 20-character interior; the menu places the two labels inside
        /// these boxes.
        /// </summary>
        public static void Ramka2(int xc, int yc)
        {
            CRT.CRT.GotoXY(xc, yc); Writeln("//", "====================", "\\\\");
            CRT.CRT.GotoXY(xc, yc + 1); Writeln("||", "                    ", "||");
            CRT.CRT.GotoXY(xc, yc + 2); Writeln("||", "                    ", "||");
            CRT.CRT.GotoXY(xc, yc + 3); Writeln("||", "                    ", "||");
            CRT.CRT.GotoXY(xc, yc + 4); Writeln("||", "                    ", "||");
            CRT.CRT.GotoXY(xc, yc + 5); Writeln("\\\\", "====================", "//");
        }

        /// <summary>
        /// Draws the seven-row bordered banner used on the splash and menu screens.
        /// </summary>
        public static void Ramka1(int xv, int yv)
        {
            CRT.CRT.GotoXY(xv, yv); Writeln("<<", "===================================================================", ">>");
            CRT.CRT.GotoXY(xv, yv + 1); Writeln("||", "                                                                   ", "||");
            CRT.CRT.GotoXY(xv, yv + 2); Writeln("||", "   ", "  ", "/\\", "  ", "/\\", "     ", "/\\", "   ", "{}", ' ', "|\\\\", ' ', "||", "     ", "/\\", "  ", "/\\", "   ", "||===", ' ', "|\\\\", ' ', "||", ' ', "||", "  ", "||", "    ", "||");
            CRT.CRT.GotoXY(xv, yv + 3); Writeln("||", "    ", "//\\\\//\\\\", "   ", "====", "  ", "||", ' ', "||\\\\||", "    ", "//\\\\//\\\\", "  ", "||===", ' ', "||\\\\||", ' ', "||", "  ", "||", "    ", "||");
            CRT.CRT.GotoXY(xv, yv + 4); Writeln("||", "   ", "//", "      ", "\\\\", ' ', "//", "  ", "\\\\", ' ', "||", ' ', "||", ' ', "\\\\|", "   ", "//", "      ", "\\\\", ' ', "||===", ' ', "||", ' ', "\\\\|", ' ', "\\\\==//", "    ", "||");
            CRT.CRT.GotoXY(xv, yv + 5); Writeln("||", "                                                                   ", "||");
            CRT.CRT.GotoXY(xv, yv + 6); Writeln("<<", "===================================================================", ">>");
        }

        public static void Logo(int x2, int y2)
        {
            CRT.CRT.GotoXY(x2, y2); Writeln("__", "     ", "__", "   ", "_________", "   ", "  ", "_______");
            CRT.CRT.GotoXY(x2, y2 + 1); Writeln("___", "    ", "__", "   ", "_________", "   ", "  ", "_______");
            CRT.CRT.GotoXY(x2, y2 + 2); Writeln("__", ' ', "__", "  ", "__", "   ", "__", "          ", "//");
            CRT.CRT.GotoXY(x2, y2 + 3); Writeln("__", "  ", "__", ' ', "__", "   ", "_____", "      ", "_________");
            CRT.CRT.GotoXY(x2, y2 + 4); Writeln("__", "   ", "__", ' ', '_', "   ", "_____", "      ", "       ", "//");
            CRT.CRT.GotoXY(x2, y2 + 5); Writeln("__", "    ", "___", "   ", "__", "          ", "_______");
            CRT.CRT.GotoXY(x2, y2 + 6); Writeln("__", "     ", "__", "   ", "__", "          ", "_______");
        }

        /// <summary>
        /// Draws large block-letter text across rows yi..yi+20 and then the final score on row
        /// yi+21.
        /// </summary>
        public static void lose(int x11, int y11)
        {
            CRT.CRT.GotoXY(x11, y11); Writeln("       ", "GGGGGGGG", "             ", "AA", "          ", "MM", "        ", "MM", "   ", "EEEEEEEEEEE");
            CRT.CRT.GotoXY(x11, y11 + 1); Writeln("    ", "GGG", "       ", "GGG", "          ", "AAAA", "         ", "MMM", "      ", "MMM", "   ", "EE", "         ");
            CRT.CRT.GotoXY(x11, y11 + 2); Writeln("   ", "GGG", "                    ", 'A', "    ", 'A', "        ", "MM", ' ', 'M', "    ", 'M', ' ', "MM", "   ", "EE", "         ");
            CRT.CRT.GotoXY(x11, y11 + 3); Writeln("  ", "GGG", "                    ", 'A', "      ", 'A', "       ", "MM", "  ", 'M', "  ", 'M', "  ", "MM", "   ", "EEEEEEEEEE", ' ');
            CRT.CRT.GotoXY(x11, y11 + 4); Writeln("  ", "GGG", "                   ", "AAAAAAAAAA", "      ", "MM", "   ", "MM", "   ", "MM", "   ", "EEEEEEEEEE", ' ');
            CRT.CRT.GotoXY(x11, y11 + 5); Writeln("   ", "GGG", "      ", "GGGGGG", "     ", "AA", "        ", "AA", "     ", "MM", "        ", "MM", "   ", "EE", "         ");
            CRT.CRT.GotoXY(x11, y11 + 6); Writeln("    ", "GGG", "         ", "GG", "    ", "AA", "          ", "AA", "    ", "MM", "        ", "MM", "   ", "EE", "         ");
            CRT.CRT.GotoXY(x11, y11 + 7); Writeln("      ", "GGGGGGGGGG", "     ", "AA", "            ", "AA", "   ", "MM", "        ", "MM", "   ", "EEEEEEEEEEE");
            CRT.CRT.GotoXY(x11, y11 + 8); Writeln("                                                                  ");
            CRT.CRT.GotoXY(x11, y11 + 9); Writeln("                                                                  ");
            CRT.CRT.GotoXY(x11, y11 + 10); Writeln("                                                                  ");
            CRT.CRT.GotoXY(x11, y11 + 11); Writeln("      ", "OOOOOOOO", "       ", "AA", "            ", "AA", "   ", "EEEEEEEEEEEE", "   ", "RRRRRRRR", "   ");
            CRT.CRT.GotoXY(x11, y11 + 12); Writeln("    ", "OOO", "      ", "OOO", "      ", "AA", "          ", "AA", "    ", "EE", "             ", "RR", "     ", "RRR", ' ');
            CRT.CRT.GotoXY(x11, y11 + 13); Writeln("    ", "OOO", "      ", "OOO", "       ", "AA", "        ", "AA", "     ", "EE", "             ", "RR", "     ", "RRR", ' ');
            CRT.CRT.GotoXY(x11, y11 + 14); Writeln("    ", "OOO", "      ", "OOO", "        ", "AA", "      ", "AA", "      ", "EEEEEEEEEEE", "    ", "RR", "    ", "RR", "   ");
            CRT.CRT.GotoXY(x11, y11 + 15); Writeln("    ", "OOO", "      ", "OOO", "         ", "AA", "    ", "AA", "       ", "EEEEEEEEEEE", "    ", "RRRRRRR", "    ");
            CRT.CRT.GotoXY(x11, y11 + 16); Writeln("    ", "OOO", "      ", "OOO", "          ", "AA", "  ", "AA", "        ", "EE", "             ", "RRRRRRR", "    ");
            CRT.CRT.GotoXY(x11, y11 + 17); Writeln("    ", "OOO", "      ", "OOO", "          ", " AAAA", "         ", "EE", "             ", "RR", "    ", "RR", "   ");
            CRT.CRT.GotoXY(x11, y11 + 18); Writeln("      ", "OOOOOOOO", "              ", "AA", "          ", "EEEEEEEEEEEE", "   ", "RR", "      ", "RR", ' ');
            CRT.CRT.GotoXY(x11, y11 + 19); Writeln("                                                                                                          ");
            CRT.CRT.GotoXY(x11, y11 + 20); Writeln("                                                                                                          ");
            // Prints count, which by now is the number of frames the last game lasted.
            CRT.CRT.GotoXY(x11, y11 + 21); Writeln("                           ", "Your score:", ' ', count);
        }

        public static void Load(int x4, int y4)
        {
            CRT.CRT.GotoXY(x4, y4); Writeln("Нажмите <Enter> для продолжения...");
        }

        public static void Zvezda(int x3, int y3)
        {
            CRT.CRT.GotoXY(x3, y3); Writeln("_/|_");
            CRT.CRT.GotoXY(x3, y3 + 1); Writeln(">,\"<");
        }

        public static void Razr(int xr, int yr)
        {
            CRT.CRT.GotoXY(xr, yr); Writeln("Игра издательства \"СЕВЕРНАЯ СТУДИЯ\",");
            CRT.CRT.GotoXY(xr, yr + 1); Writeln(' ');
            CRT.CRT.GotoXY(xr, yr + 2); Writeln("Компании \"Стальной ёж\",");
            CRT.CRT.GotoXY(xr, yr + 3); Writeln(' ');
            CRT.CRT.GotoXY(xr, yr + 4); Writeln("Разработчики: Пётр Смирнов, Олег Кузнецов и Сергей Орлов.");
        }

        public static void Zast(int xq, int yq)
        {
            CRT.CRT.GotoXY(xq, yq); Writeln("__", "     ", "__", "   ", "_________", "   ", "  ", "_______");
            CRT.CRT.GotoXY(xq, yq + 1); Writeln("___", "    ", "__", "   ", "_________", "   ", "  ", "_______");
            CRT.CRT.GotoXY(xq, yq + 2); Writeln("__", ' ', "__", "  ", "__", "   ", "__", "          ", "//");
            CRT.CRT.GotoXY(xq, yq + 3); Writeln("__", "  ", "__", ' ', "__", "   ", "_____", "      ", "_________");
            CRT.CRT.GotoXY(xq, yq + 4); Writeln("__", "   ", "__", ' ', '_', "   ", "_____", "      ", "       ", "//");
            CRT.CRT.GotoXY(xq, yq + 5); Writeln("__", "    ", "___", "   ", "__", "          ", "_______");
            CRT.CRT.GotoXY(xq, yq + 6); Writeln("__", "     ", "__", "   ", "__", "          ", "_______");
        }

        /// <summary>
        /// Draws one '*' of the loading bar; PlayGame calls this once per column to fill the bar
        /// one step at a time.
        /// </summary>
        public static void Zagr2(int xa, int ya)
        {
            CRT.CRT.GotoXY(xa, ya); Writeln('*');
        }

        /// <summary>
        /// Draws the loading-bar frame and its caption; PlayGame fills the inner row yz+1 with
        /// Zagr2.
        /// </summary>
        public static void Zagr(int xz, int yz)
        {
            CRT.CRT.GotoXY(xz, yz); Writeln('/', "---------------------------------", '\\');
            CRT.CRT.GotoXY(xz, yz + 1); Writeln('|', "                                 ", '|');
            CRT.CRT.GotoXY(xz, yz + 2); Writeln('\\', "---------------------------------", '/');
            CRT.CRT.GotoXY(xz, yz + 3); Writeln("            ", "Загрузка...", "            ");
        }

        /// <summary>
        /// Draws the eight-row picture that PlayGame slides from right to left across row 70.
        /// </summary>
        public static void Mash(int xm, int ym)
        {
            CRT.CRT.GotoXY(xm, ym); Writeln("              ", "////////////////");
            CRT.CRT.GotoXY(xm, ym + 1); Writeln("             ", "//", "     ", "///////////");
            CRT.CRT.GotoXY(xm, ym + 2); Writeln(' ', "//////////////////////////////////");
            CRT.CRT.GotoXY(xm, ym + 3); Writeln(' ', "////////////////////////////////////");
            CRT.CRT.GotoXY(xm, ym + 4); Writeln("//////////////////////////////////////");
            CRT.CRT.GotoXY(xm, ym + 5); Writeln("//////////////////////////////////////");
            CRT.CRT.GotoXY(xm, ym + 6); Writeln("   ", "////", "              ", "////");
            CRT.CRT.GotoXY(xm, ym + 7); Writeln("   ", ' ', "//", "                ", ' ', "//");
        }

        /// <summary>
        /// Draws the playfield border: a top line at row 10, a bottom line at row 71, and one
        /// side-wall row per iteration at column v.
        /// </summary>
        public static void ramka()
        {
            CRT.CRT.TextBackground(0);
            for (int i = 1; i <= 71; i++)
            {
                CRT.CRT.TextColor(15);
                CRT.CRT.GotoXY(30, 10); Write("___________________________________________________________________________________");
                y2++;
                CRT.CRT.GotoXY(v, y2); Write('|', "         |                                                            |          ", '|');
                // Wrap: y2 goes back to 10 once it reaches 71. The 71 iterations exceed the 61
                // wall rows (11..71), so each call redraws every wall row whatever y2 starts at.
                // Example: starting at 10, the call draws rows 11..71, wraps, and then draws
                // 11..20, leaving y2 at 20 for the next frame.
                if (y2 == 71) y2 = 10;
                Writeln();
                CRT.CRT.GotoXY(30, 71); Write("___________________________________________________________________________________");
            }
        }

        /// <summary>
        /// Runs the whole session in sequence: splash, menu, game loop, game over. The state fields
        /// are reset only after the first screen clear.
        /// </summary>
        public static void PlayGame()
        {
            CRT.CRT.setwindowsize(135, y);
            menu = 0;
            CRT.CRT.TextColor(15);
            Logo(51, 1);
            CRT.CRT.Delay(5);
            CRT.CRT.TextColor(2);
            Ramka1(32, 10);
            CRT.CRT.Delay(5);
            int c = 20;
            int b = 25;
            CRT.CRT.TextBackground(0);
            CRT.CRT.ClrScr(); v = 30;
            x1 = 67; y1 = 70;
            y2 = 10;
            // Start values for a game: the player begins at (67, 70), the bottom-most row allowed,
            // with 3 lives and no hits.
            game_over = 0; new_game = 0; live = 3;
            CRT.CRT.TextColor(2);
            // Slides the title from column 1 to column n, redrawing it every 15 ms; each redraw
            // overwrites the previous copy one column to the left.
            for (int f = 1; f <= n; f++)
            {
                Zast(f, 1); CRT.CRT.Delay(15);
            }
            CRT.CRT.TextColor(2);
            // Slides the picture the other way, from column n down to column 1 along row 70.
            for (int l = n; l >= 1; l--)
            {
                Mash(l, 70); CRT.CRT.Delay(15);
            }
            CRT.CRT.TextColor(2);
            Zagr(50, 30); CRT.CRT.Delay(5);
            CRT.CRT.TextColor(15);
            Razr(5, 17); CRT.CRT.Delay(5);
            CRT.CRT.TextColor(14);
            // Fills the bar interior at columns 51..83 of row 31 with 33 stars, waiting n = 100 ms
            // after each one, so the bar takes about 3.3 seconds.
            for (int o = 51; o <= 83; o++)
            {
                Zagr2(o, 31); CRT.CRT.Delay(n);
            }
            CRT.CRT.TextColor(15);
            Logo(51, 40); CRT.CRT.Delay(5);
            CRT.CRT.TextColor(14);
            Zvezda(15, h);
            Zvezda(85, 15);
            Zvezda(120, 45);
            CRT.CRT.TextColor(15);
            Load(51, 50);
            // Any key ends the splash, but only Enter sets menu = 1 and draws the menu.
            key = CRT.CRT.ReadKey();
            if (key == '\r')
            {
                CRT.CRT.ClrScr();
                menu = 1;
            }
            if (menu == 1)
            {
                CRT.CRT.ClrScr();
                CRT.CRT.TextColor(15);
                Logo(51, 1);
                CRT.CRT.Delay(5);
                CRT.CRT.TextColor(2);
                Ramka1(32, 10);
                CRT.CRT.Delay(5);
                CRT.CRT.TextColor(15);
                // Draws the menu frame: a top line at row 20, a bottom line at row 71, and side
                // walls on rows 21..71, because c starts at 20 and advances once in each of the 51
                // iterations.
                for (int a = 1; a <= 51; a++)
                {
                    CRT.CRT.GotoXY(25, 20); Write("<<=================================================================================>>");
                    c++;
                    CRT.CRT.GotoXY(b, c); Write("||", "                                                                                 ", "||");
                    if (c == 10) c = 10;
                    Writeln();
                    CRT.CRT.GotoXY(25, 71); Write("<<=================================================================================>>");
                }
                CRT.CRT.TextColor(2);
                Ramka2(w, 30); Ramka2(w, w); CRT.CRT.Delay(5);
                CRT.CRT.TextColor(14);
                Zvezda(15, x);
                Zvezda(n, 7);
                Zvezda(120, 50);
                CRT.CRT.TextColor(14);
                Text1(h, 32);
                CRT.CRT.TextColor(14);
                Text2(61, 57);
            }
            // This second key is read whether or not the menu was shown. Only Enter starts a game;
            // any other key leaves new_game at 0, and PlayGame returns.
            key = CRT.CRT.ReadKey();
            if (key == '\r')
            {
                CRT.CRT.ClrScr();
                new_game = 1;
            }
            if (new_game == 1)
            {
                CRT.CRT.ClrScr();
                // Seeds the random generator so that obstacle patterns differ from run to run.
                Randomize();
                do
                {
                    CRT.CRT.GotoXY(124, 5); CRT.CRT.TextColor(4); Write("Life ", live);
                    ramka();
                    // Score increases by one per frame, before any collision is checked in that
                    // frame.
                    count++;
                    CRT.CRT.GotoXY(x1, y1); CRT.CRT.TextColor(4); Write(Chr(14));
                    CRT.CRT.GotoXY(x1, y1 + 1); Write(Chr(14));
                    // At most one key is consumed per frame, so movement advances one cell per 150
                    // ms tick even when a key is held down.
                    if (CRT.CRT.KeyPressed())
                    {
                        k1 = CRT.CRT.ReadKey();
                        // A zero character marks an extended key, whose code arrives on the next
                        // ReadKey. '\'' and '%' move right and left, '(' and '&' move down and up.
                        if (k1 == 0)
                        {
                            k1 = CRT.CRT.ReadKey();
                            // Each direction stops at its limit instead of wrapping: x1 stays
                            // within 41..n and y1 within 11..70.
                            if (k1 == '\'') { if (x1 == n) x1 = x1; else x1++; }
                            if (k1 == '%') { if (x1 == 41) x1 = x1; else x1--; }
                            if (k1 == '(') { if (y1 == 70) y1 = y1; else y1++; }
                            if (k1 == '&') { if (y1 == 11) y1 = y1; else y1--; }
                        }
                    }
                    if (count % 1 == 0)
                    {
                        // Refills grid row 0 with values from Random(n) for every column; only a
                        // value of 1 becomes a visible obstacle, so each column spawns one about
                        // once in 100 frames.
                        for (j = 1; j <= w; j++)
                        {
                            m[j].NullBasedArray[0] = Random(n);
                        }
                        CRT.CRT.GotoXY(10, 5); CRT.CRT.TextColor(15); Write("Score ", count);
                        // Shifts every column down one row. The loop walks i from h-1 down to 1 so
                        // that each cell is copied before it is overwritten; row 0 is left holding
                        // the fresh values and the old row h-1 is dropped.
                        for (i = h - 1; i >= 1; i--)
                        {
                            for (j = 1; j <= w; j++)
                            {
                                m[j].NullBasedArray[i + 1 - 1] = m[j].NullBasedArray[i - 1];
                                // Each obstacle is drawn twice: at (j+40, i+10) and diagonally
                                // offset at (j+44, i+11).
                                if (m[j].NullBasedArray[i + 1 - 1] == 1)
                                {
                                    CRT.CRT.GotoXY(j + 40, i + 10); CRT.CRT.TextColor(6); Write('0');
                                    CRT.CRT.GotoXY(j + 44, i + 11); Write('0');
                                    // A hit is counted only when the player's top cell lands
                                    // exactly on the second, offset '0'. Every hit costs one life
                                    // and adds one to game_over, even when several hits happen in
                                    // the same frame.
                                    if (j + 44 == x1 && i + 11 == y1)
                                    {
                                        live -= 1;
                                        game_over++;
                                    }
                                    // Jumping from 3 to 4 is the loop's exit value, so the third
                                    // hit ends the game. Example: hits in frames 40, 95 and 130
                                    // give game_over values 1, 2 and 3, and 3 is turned into 4 at
                                    // once.
                                    if (game_over == 3) game_over = 4;
                                }
                            }
                        }
                    }
                    // 150 ms per frame, followed by a full clear. Because of this, everything
                    // above, including the border and the lives line, is redrawn from scratch
                    // every frame.
                    CRT.CRT.Delay(150);
                    CRT.CRT.ClrScr();
                } while (game_over != 4);
                // Shows the game-over screen with the final score and waits for one key; pressing
                // Enter also clears the screen before PlayGame returns.
                if (game_over == 4)
                {
                    CRT.CRT.ClrScr();
                    lose(30, 30);
                    key = CRT.CRT.ReadKey();
                    if (key == '\r')
                    {
                        CRT.CRT.ClrScr();
                    }
                }
            }
        }
        /// <summary>
        /// Marks the program as a console application and adds the "ru" locale entries to
        /// __CONFIG__, then calls the library setup routines. The ac guard means a second call does
        /// nothing, including the two Add calls.
        /// </summary>
        public static void AssignStandardTextFiles()
        {
            if (!ac)
            {
                ac = true;
                PABCSystem.PABCSystem.IsConsoleApplication = true;
                PABCSystem.PABCSystem.__CONFIG__.Add("locale", "ru");
                PABCSystem.PABCSystem.__CONFIG__.Add("full_locale", "ru-RU");
                PABCSystem_implementation______.PABCSystem_implementation______.bh();
                PABCExtensions_implementation______.PABCExtensions_implementation______.bk();
                CRT_implementation______.CRT_implementation______.bl();
            }
        }
        /// <summary>
        /// Creates the grid only if it does not exist yet; repeated calls keep the same instance
        /// and its contents.
        /// </summary>
        public static void InitBasedArrays()
        {
            if (m == null) m = new Tarray();
        }

		
	}
}
