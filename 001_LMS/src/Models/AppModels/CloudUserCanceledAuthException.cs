/*
 * Exception with no members that signals that the user cancelled cloud authentication.
 */
using System;

namespace LMS.Models.AppModels
{
    public class CloudUserCanceledAuthException : Exception
    {
    }
}
