/*
 * Sends a caught exception to error reporting.
 */
using System;

namespace LMS.Interfaces
{
	public interface IInsightService
	{
		void Report(Exception error);
	}
}
