/*
 * Exception with no members that signals an invalid cloud license by its type alone.
 */
using System;

namespace LMS.Models.AppModels
{
    public class CloudNotValidLicenseException : Exception
    {
    }
}
