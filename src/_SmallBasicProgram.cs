/*
 * A one-screen shooting game: a balloon drifts up and down near the left edge of the window, and a
 * block-shaped player on the right edge moves with the Up and Down keys and fires a bullet
 * leftward with Space. Every value lives in static fields shared by the main loop and the key
 * handlers. The handlers only set flags, set the direction or create a bullet. _Main sets the
 * constants, creates the shapes, subscribes the handlers and then loops. Each pass paces the
 * frame, moves the balloon, moves the player while a key is held, and moves and hit-tests any
 * bullet. The loop ends only when a hit sets gamewon.
 */
using Microsoft.SmallBasic.Library;

internal sealed class _SmallBasicProgram {
    private static Primitive fps;
    private static Primitive balloon_diameter;
    private static Primitive balloon_speed;
    private static Primitive secs_till_ball_changes_dir;
    private static Primitive frames_till_ball_changes_dir;
    private static Primitive player_width;
    private static Primitive player_height;
    private static Primitive player_barrel_width;
    private static Primitive player_barrel_height;
    private static Primitive player_speed;
    private static Primitive bullet_height;
    private static Primitive bullet_width;
    private static Primitive bullet_speed;
    private static Primitive window_padding;
    private static Primitive currstep;
    private static Primitive gamewon;
    private static Primitive playermoving;
    private static Primitive bulletexists;
    private static Primitive missedshots;
    private static Primitive gw;
    private static Primitive gh;
    private static Primitive bullet;
    private static Primitive millisecondsperframe;
    private static Primitive balloon;
    private static Primitive balloonx;
    private static Primitive balloony;
    private static Primitive playerbody;
    private static Primitive playerbarrel;
    private static Primitive playerbodyx;
    private static Primitive playerbarrelx;
    private static Primitive playerbodyy;
    private static Primitive playerbarrely;
    private static Primitive newplayerbodyy;
    private static Primitive playerdirection;
    private static Primitive bulletx;
    private static Primitive bullety;
    private static Primitive newbulletx;
    private static Primitive bx;
    private static Primitive by;
    private static Primitive sx;
    private static Primitive sy;
    private static Primitive centrepointdistancex;
    private static Primitive centrepointdistancey;
    private static Primitive cornerdistancesq;
    private static Primitive delay;
    private static Primitive start;
    private static Primitive balloondirection;
    private static Primitive balloondeltay;
    private static Primitive x;
    internal static void _Main() {
        Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
        fps = ((Primitive)(60));
        balloon_diameter = ((Primitive)(30));
        balloon_speed = ((Primitive)(3));
        secs_till_ball_changes_dir = ((Primitive)(5));
        // A count of frames rather than seconds: 5 * 60 = 300 frames between random direction
        // picks.
        frames_till_ball_changes_dir = (secs_till_ball_changes_dir * fps);
        player_width = ((Primitive)(60));
        player_height = ((Primitive)(30));
        player_barrel_width = ((Primitive)(20));
        player_barrel_height = ((Primitive)(15));
        player_speed = ((Primitive)(2));
        bullet_height = ((Primitive)(10));
        bullet_width = ((Primitive)(10));
        // 3 * 1.5 gives 4.5 pixels per frame, so the bullet moves faster than the balloon.
        bullet_speed = (balloon_speed * ((Primitive)(1.5M)));
        window_padding = ((Primitive)(10));
        // Starting at the threshold makes the first animateballoon call pick a direction and set
        // balloondeltay before the balloon's first move.
        currstep = frames_till_ball_changes_dir;
        gamewon = ((Primitive)("False"));
        playermoving = ((Primitive)("False"));
        bulletexists = ((Primitive)("False"));
        missedshots = ((Primitive)(0));
        // Width is read only once here. Height is read again in changeydirection.
        gw = GraphicsWindow.Width;
        gh = GraphicsWindow.Height;
        createballoon();
        createplayer();
        // Key events only record intent. All movement happens in the main loop, one step per
        // frame.
        GraphicsWindow.KeyDown += new SmallBasicCallback(onkeydown);
        GraphicsWindow.KeyUp += new SmallBasicCallback(onkeyup);
        while (Primitive.ConvertToBoolean((gamewon == ((Primitive)("False"))))) {
            setframerate();
            animateballoon();
            if (Primitive.ConvertToBoolean((playermoving == ((Primitive)("True"))))) {
                moveplayer();
            }
            if (Primitive.ConvertToBoolean((bulletexists == ((Primitive)("True"))))) {
                movebullet();
                checkbulletballooncollision();
            }
        }
        TextWindow.PauseIfVisible();
        Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
    }
    internal static void createballoon() {
        GraphicsWindow.BrushColor = ((Primitive)("YellowGreen"));
        GraphicsWindow.PenColor = ((Primitive)("LimeGreen"));
        balloon = Shapes.AddEllipse(balloon_diameter, balloon_diameter);
        balloonx = window_padding;
        // Picks a random centre inside the padded band and converts it to a top edge. For example,
        // with gh = 480, GetRandomNumber(460) gives 1..460, plus 10 and minus 15 gives -4..455. A
        // start past an edge is turned back by animateballoon's edge check.
        balloony = ((Math.GetRandomNumber((gh - (window_padding * ((Primitive)(2))))) + window_padding) - (balloon_diameter / ((Primitive)(2))));
        Shapes.Move(balloon, balloonx, balloony);
    }
    internal static void createplayer() {
        GraphicsWindow.BrushColor = ((Primitive)("Black"));
        GraphicsWindow.PenColor = ((Primitive)("Black"));
        playerbody = Shapes.AddRectangle(player_width, player_height);
        playerbarrel = Shapes.AddRectangle(player_barrel_width, player_barrel_height);
        // Sets the body against the right padding and the barrel just to its left, centred
        // vertically on the body. For example, with gw = 640, the body is at x 570 and the barrel
        // at 550.
        playerbodyx = ((gw - window_padding) - player_width);
        playerbarrelx = (playerbodyx - player_barrel_width);
        playerbodyy = ((gh / ((Primitive)(2))) - (player_height / ((Primitive)(2))));
        playerbarrely = ((playerbodyy + (player_height / ((Primitive)(2)))) - (player_barrel_height / ((Primitive)(2))));
        Shapes.Move(playerbody, playerbodyx, playerbodyy);
        Shapes.Move(playerbarrel, playerbarrelx, playerbarrely);
    }
    internal static void moveplayer() {
        // playerdirection is -1 or 1, so each frame moves the body 2 pixels.
        newplayerbodyy = (playerbodyy + (playerdirection * player_speed));
        // A step that would touch either padded edge is dropped, so the player stops short of the
        // edge rather than being clamped. For example, with gh = 480, the body's top must stay
        // strictly between 10 and 440.
        if (Primitive.ConvertToBoolean(Primitive.op_And((newplayerbodyy > window_padding), ((newplayerbodyy + player_height) < (gh - window_padding))))) {
            playerbodyy = newplayerbodyy;
            // The barrel is recomputed from the body so the two shapes stay aligned.
            playerbarrely = ((playerbodyy + (player_height / ((Primitive)(2)))) - (player_barrel_height / ((Primitive)(2))));
            Shapes.Move(playerbody, playerbodyx, playerbodyy);
            Shapes.Move(playerbarrel, playerbarrelx, playerbarrely);
        }
    }
    internal static void onkeydown() {
        if (Primitive.ConvertToBoolean((GraphicsWindow.LastKey == ((Primitive)("Up"))))) {
            playermoving = ((Primitive)("True"));
            // Screen y grows downward, so -1 moves the player up.
            playerdirection = -1;
        } else if (Primitive.ConvertToBoolean((GraphicsWindow.LastKey == ((Primitive)("Down"))))) {
            playermoving = ((Primitive)("True"));
            playerdirection = ((Primitive)(1));
        } else if (Primitive.ConvertToBoolean((GraphicsWindow.LastKey == ((Primitive)("Space"))))) {
            shoot();
        }
    }
    internal static void shoot() {
        // Only one bullet can exist at a time. Space is ignored until the current bullet hits or
        // leaves the screen.
        if (Primitive.ConvertToBoolean((bulletexists == ((Primitive)("False"))))) {
            createbullet();
        }
    }
    internal static void createbullet() {
        GraphicsWindow.BrushColor = ((Primitive)("Gray"));
        GraphicsWindow.PenColor = ((Primitive)("Gray"));
        bullet = Shapes.AddRectangle(bullet_width, bullet_height);
        // The bullet starts just left of the barrel's tip, centred on the barrel's height.
        bulletx = (playerbarrelx - bullet_width);
        bullety = ((playerbarrely + (player_barrel_height / ((Primitive)(2)))) - (bullet_height / ((Primitive)(2))));
        Shapes.Move(bullet, bulletx, bullety);
        // Set last, so the main loop never moves a bullet whose name and position are not yet set.
        bulletexists = ((Primitive)("True"));
    }
    internal static void movebullet() {
        newbulletx = (bulletx - bullet_speed);
        // Once the next step would reach the left padding, the bullet is removed and counted as
        // missed, and a new shot is allowed.
        if (Primitive.ConvertToBoolean((newbulletx > window_padding))) {
            bulletx = newbulletx;
            Shapes.Move(bullet, bulletx, bullety);
        } else {
            Shapes.Remove(bullet);
            missedshots = (missedshots + ((Primitive)(1)));
            bulletexists = ((Primitive)("False"));
        }
    }
    internal static void checkbulletballooncollision() {
        // Tests the circle against the bullet's rectangle, using the centres of both shapes.
        bx = (balloonx + (balloon_diameter / ((Primitive)(2))));
        by = (balloony + (balloon_diameter / ((Primitive)(2))));
        sx = (bulletx + (bullet_width / ((Primitive)(2))));
        sy = (bullety + (bullet_height / ((Primitive)(2))));
        centrepointdistancex = Math.Abs((bx - sx));
        centrepointdistancey = Math.Abs((by - sy));
        // A quick bounding-box rejection: on each axis, the gap between centres must be under 5 +
        // 15 = 20.
        if (Primitive.ConvertToBoolean(Primitive.op_And((centrepointdistancex < ((bullet_width / ((Primitive)(2))) + (balloon_diameter / ((Primitive)(2))))), (centrepointdistancey < ((bullet_height / ((Primitive)(2))) + (balloon_diameter / ((Primitive)(2)))))))) {
            // If the circle's centre lies within the rectangle's horizontal span, the vertical
            // overlap already proven means a hit. The next branch does the same for the vertical
            // span.
            if (Primitive.ConvertToBoolean((centrepointdistancex <= (bullet_width / ((Primitive)(2)))))) {
                gamewon = ((Primitive)("True"));
            } else if (Primitive.ConvertToBoolean((centrepointdistancey <= (bullet_height / ((Primitive)(2)))))) {
                gamewon = ((Primitive)("True"));
            } else {
                // Otherwise the nearest contact is a rectangle corner, so the squared distance
                // from that corner is compared with the radius squared, 225. For example, dx = 14
                // and dy = 16 give 81 + 121 = 202, a hit. dx = 17 and dy = 16 give 144 + 121 =
                // 265, a miss.
                cornerdistancesq = (Math.Power((centrepointdistancex - (bullet_width / ((Primitive)(2)))), ((Primitive)(2))) + Math.Power((centrepointdistancey - (bullet_height / ((Primitive)(2)))), ((Primitive)(2))));
                if (Primitive.ConvertToBoolean((cornerdistancesq <= Math.Power((balloon_diameter / ((Primitive)(2))), ((Primitive)(2)))))) {
                    gamewon = ((Primitive)("True"));
                }
            }
        }
    }
    internal static void onkeyup() {
        // Releasing either arrow stops movement, even if the other arrow is still held.
        if (Primitive.ConvertToBoolean(Primitive.op_Or((GraphicsWindow.LastKey == ((Primitive)("Up"))),
                    (GraphicsWindow.LastKey == ((Primitive)("Down"))))))
        {
            playermoving = ((Primitive)("False"));
        }
    }
    internal static void setframerate() {
        // 1000 / 60 gives about 16.67 ms per frame.
        millisecondsperframe = (((Primitive)(1000)) / fps);
        // Subtracts the time spent since the previous frame began. If the work took longer than a
        // frame, no wait happens.
        delay = (millisecondsperframe - (Clock.ElapsedMilliseconds - start));
        if (Primitive.ConvertToBoolean((delay > ((Primitive)(0))))) {
            Program.Delay(delay);
        }
        // The mark is taken after the wait, so the next frame's work is measured from here.
        start = Clock.ElapsedMilliseconds;
    }
    internal static void changeydirection() {
        getrandballoondirection();
        // Height is re-read here, so these bounds and those of later frames follow a resized
        // window.
        gh = GraphicsWindow.Height;
        // These edge checks override the random pick so that the balloon is always sent back
        // inside. The top forces downward and the bottom forces upward.
        if (Primitive.ConvertToBoolean((balloony <= window_padding))) {
            balloondirection = ((Primitive)(1));
        }
        if (Primitive.ConvertToBoolean((balloony >= ((gh - window_padding) - balloon_diameter)))) {
            balloondirection = -1;
        }
        // Gives a per-frame step of +3 or -3 pixels.
        balloondeltay = (balloondirection * balloon_speed);
    }
    internal static void getrandballoondirection() {
        // GetRandomNumber(2) returns 1 or 2, which makes the two directions about equally likely.
        x = Math.GetRandomNumber(((Primitive)(2)));
        if (Primitive.ConvertToBoolean((x == ((Primitive)(1))))) {
            balloondirection = ((Primitive)(1));
        } else {
            balloondirection = -1;
        }
    }
    internal static void animateballoon() {
        currstep = (currstep + ((Primitive)(1)));
        // Direction changes every 300 frames, or at once when the balloon is at either padded
        // edge. The counter resets in both cases. For example, at balloony = 9 the direction
        // becomes 1 and the balloon moves to 12.
        if (Primitive.ConvertToBoolean(Primitive.op_Or(Primitive.op_Or((currstep >= frames_till_ball_changes_dir), (balloony <= window_padding)), (balloony >= ((gh - window_padding) - balloon_diameter))))) {
            changeydirection();
            currstep = ((Primitive)(0));
        }
        balloony = (balloony + balloondeltay);
        Shapes.Move(balloon, balloonx, balloony);
    }
}
