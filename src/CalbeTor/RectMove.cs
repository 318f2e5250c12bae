/*
 * Tracks a horizontal scroll offset in 16.16 fixed point, with x as the current offset and x_aim
 * as the snap target, both pixel counts shifted left 16 bits. XMoveMove moves x during drags,
 * XMoveUp picks the next page on release, and XMoveUpdate eases x toward it.
 */
using UnityEngine;

namespace CalbeTor
{
    public class RectMove
    {
        public int x = 0;
        public int x_v;
        public int x_aim;
        public int x_step;
        int x_num_max;
        const int SELECT_MAX = 650;

        bool loop;

        public void XMoveSet(int num, int num_max, int step, bool isLoop)
        {
            x_step = step;
            x_num_max = num_max;
            x_aim = x_step * num << 16;
            loop = isLoop;
            if (x_aim >= x_step * x_num_max << 16)
            {
                x_aim = x_step * x_num_max << 16;
            }

            // x_step << 15 is half a step, so x starts half a page short of the aim.
            x = x_aim - (x_step << 15);
        }

        public void XMoveInto()
        {
            x = x_aim;
        }

        public void XMoveUpdate()
        {
            int derta_x = x_aim - x;
            if (derta_x > SELECT_MAX << 16)
            {
                derta_x = SELECT_MAX << 16;
            }

            if (derta_x < -SELECT_MAX << 16)
            {
                derta_x = -SELECT_MAX << 16;
            }

            // Each call covers a quarter of the remaining distance, which is capped at 650 pixels
            // first; from 100 pixels behind, x moves 25, then 18.75.
            x = x + (derta_x >> 2);
        }

        public void XMoveUp()
        {
            int index = 1;
            // The target moves one step when x has passed the aim by more than a seventh of a step
            // (174 pixels for a 1220 step), or when the last drag delta was beyond 10 in the
            // matching direction.
            if (x - x_aim > (x_step / 7 << 16) || x_v < -10)
            {
                x_aim = x_aim + index * (x_step << 16);
            }
            else if (x - x_aim < -(x_step / 7 << 16) || x_v > 10)
            {
                x_aim = x_aim - index * (x_step << 16);
            }


            if (!loop)
            {
                if (x_aim > 0)
                {
                    x_aim = 0;
                }

                if (x_aim < -((x_num_max - 1) * x_step << 16))
                {
                    x_aim = -((x_num_max - 1) * x_step << 16);
                }
            }

            x_v = 0;
        }


        public void XMoveMove(int x_derta)
        {
            x_v = x_derta;
            x = x - (x_v << 16);
        }
    }
}
