/*
 * Part of the plain Android stand-in (see README): registers a renderer for a Forms element type;
 * Forms.Init registers those that loaded assemblies declare.
 */
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
