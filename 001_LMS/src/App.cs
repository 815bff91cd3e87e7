/*
 * Xamarin.Forms application root: construction runs the shared Autofac bootstrapper, course-open
 * requests are broadcast through MessagingCenter, and lifecycle callbacks keep a static foreground
 * flag.
 */
using System;
using LMS.Bootstrapping;
using LMS.Constants;
using Xamarin;
using Xamarin.Forms;

namespace LMS
{
		public class App : Application
		{
				public App ()
				{
                        try
                        {
                            DependencyService.Get<AutofacBootstrapper>(DependencyFetchTarget.GlobalInstance).Run(this);
                        }
                        catch (System.Exception ex)
                        {
                            Insights.Report(ex, Insights.Severity.Critical);
                            // Rethrowing after the critical report means a failed bootstrap still
                            // aborts app construction.
                            throw;
                        }

				}

				public void OnCourseOpen (Guid courseId)
				{
						MessagingCenter.Send (this, AppConstants.CourseOpenEventMessage, courseId);
				}

				/// <summary>
				/// Stays false until OnStart runs.
				/// </summary>
				public static bool IsAppActive { get; private set; }

				protected override void OnStart ()
				{
						IsAppActive = true;
				}

				protected override void OnSleep ()
				{
						IsAppActive = false;
				}

				protected override void OnResume ()
				{
						IsAppActive = true;
				}
		}
}
