/*
 * Exception carrying an integer code, which the constructor sets and which can be changed
 * afterwards.
 */
using System;

namespace LMS.Models.Exceptions
{
    public class WindowsRequestException : Exception
    {
        public WindowsRequestException(int code)
        {
            Code = code;
        }

        public int Code { get; set; }
    }
}
