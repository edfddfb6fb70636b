/*
 * Holds an integer code, a text message and an untyped object payload.
 */
using System;

namespace LorroRix
{
    public class RetV3
    {
        public int code {  get; set; }
        public String msg {  get; set; }
        public Object data {  get; set; }
    }
}
