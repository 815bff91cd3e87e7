/*
 * Converts attempt records between the local database shape (DbAttempt) and the on-premises and
 * cloud web-service shapes, and turns cloud enrollments and on-premises course and curriculum
 * statuses into the app's Course, Scorm and TrainingPlanCourse models. On the cloud path,
 * enrollments are filtered by role, catalog and registration state, then each course is built with
 * its SCORM list and a status translated from the enrollment's passing status. On the on-premises
 * path, registrations are filtered through IsActiveOnPremRegistration, and each course gets a
 * status derived from its registration and attempt counts, plus image URLs rebuilt from the
 * authority part of the service URL. Curriculum status is computed recursively, because a
 * curriculum is locked while any prerequisite curriculum is not completed. The class keeps no
 * state, so calls can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LMS.Models.AppModels;
using LMS.Models.CloudServiceModels.Models;
using LMS.Models.Enums;
using LMS.Models.OnPremServiceModels;
using LMS.Resources;
using Newtonsoft.Json;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Helpers;

namespace LMS.Models
{
    public class Mappers : IMappers
    {
        /// <summary>
        /// WebServiceScormId and Version are not filled here, unlike the cloud overload below, so a
        /// record built from an on-premises attempt leaves them at their defaults.
        /// </summary>
        public DbAttempt MapToDbAttempt(OnPremAttempt lastAttempt)
        {
            return new DbAttempt
            {
                CompletionStatus = lastAttempt.CompletionStatus,
                CreatedAt = lastAttempt.CreationDate,
                ModifiedAt = lastAttempt.ModificationDate,
                Points = Convert.ToInt32(lastAttempt.Points),
                Scale = Convert.ToSingle(lastAttempt.Scale),
                SuccessStatus = lastAttempt.SuccessStatus,
                State = lastAttempt.State,
                WebServiceAttemptId = lastAttempt.Id.ToString(),
                AlternateProgress = Convert.ToSingle(lastAttempt.AlternateProgress),
                Progress = Convert.ToSingle(lastAttempt.Progress)
            };
        }

        public DbAttempt MapToDbAttempt(CloudScormAttempt attempt)
        {
            return new DbAttempt
            {
                WebServiceScormId = attempt.ScormId.ToString(),
                CompletionStatus = attempt.CompletionStatus,
                CreatedAt = attempt.CreatedAt,
                ModifiedAt = attempt.ModifiedAt,
                Points = attempt.Points,
                Scale = attempt.Scale,
                SuccessStatus = attempt.SuccessStatus,
                State = attempt.State,
                Progress = attempt.Progress,
                AlternateProgress = attempt.AlternateProgress,
                Version = attempt.Version,
                WebServiceAttemptId = attempt.Id.ToString()
            };
        }

        /// <summary>
        /// new Guid(string) throws if WebServiceScormId or WebServiceCourseId is null or not a GUID
        /// string. A null attempt id becomes Guid.Empty. SpecifyKind only relabels the stored times
        /// as UTC and does not shift their values.
        /// </summary>
        public OnPremAttempt MapToOnPremAttempt(DbAttempt attempt, string loginName)
        {
            return new OnPremAttempt
            {
                ScormId = new Guid(attempt.WebServiceScormId),
                CourseId = new Guid(attempt.WebServiceCourseId),
                CompletionStatus = attempt.CompletionStatus,
                CreationDate = DateTime.SpecifyKind(attempt.CreatedAt, DateTimeKind.Utc),
                ModificationDate = DateTime.SpecifyKind(attempt.ModifiedAt, DateTimeKind.Utc),
                Points = attempt.Points,
                Scale = attempt.Scale,
                SuccessStatus = attempt.SuccessStatus,
                LoginName = loginName,
                State = attempt.State,
                Progress = attempt.Progress,
                AlternateProgress = attempt.AlternateProgress,
                Id = attempt.WebServiceAttemptId == null ? new Guid() : new Guid(attempt.WebServiceAttemptId)
            };
        }

        /// <summary>
        /// Same rules as the on-premises mapping: the scorm id must parse as a GUID, a missing
        /// attempt id becomes Guid.Empty, and the times are relabelled as UTC without conversion.
        /// </summary>
        public CloudScormAttempt MapToCloudAttempt(DbAttempt attempt, string loginName)
        {
            return new CloudScormAttempt
            {
                ScormId = new Guid(attempt.WebServiceScormId),
                EnrollmentId = attempt.WebServiceEnrollmentId,
                CompletionStatus = attempt.CompletionStatus,
                CreatedAt = DateTime.SpecifyKind(attempt.CreatedAt, DateTimeKind.Utc),
                ModifiedAt = DateTime.SpecifyKind(attempt.ModifiedAt, DateTimeKind.Utc),
                Points = attempt.Points,
                Scale = attempt.Scale,
                SuccessStatus = attempt.SuccessStatus,
                State = attempt.State,
                Version = attempt.Version,
                Progress = attempt.Progress,
                AlternateProgress = attempt.AlternateProgress,
                Id = attempt.WebServiceAttemptId == null ? new Guid() : new Guid(attempt.WebServiceAttemptId)
            };
        }

        #region Convert Cloud

        /// <summary>
        /// Returns null when enrollments is null; otherwise only learner enrollments in catalog
        /// courses with an active registration are kept. Example: a completed enrollment in a
        /// deleted course is kept, while an in-progress enrollment in the same deleted course is
        /// dropped.
        /// </summary>
        public List<Course> MapToCourses(IEnumerable<CloudEnrollment> enrollments)
        {
            Func<CloudEnrollment, bool> isLearnerEnrollment = (enrollment) => enrollment.Roles.Contains(UserRole.Learner);
            Func<CloudEnrollment, bool> isCourseFromCourseCatalog = (enrollment) => enrollment.Course.CourseCatalog != null;
            // An Active or Awaiting registration passes only if the course was completed, or the
            // course is not deleted and is either published or ended.
            Func<CloudEnrollment, bool> isActiveStatus = (enrollment) => IsActiveCloudRegistration(enrollment) &&
                    (enrollment.CoursePassingStatus == CoursePassingStatus.Completed
                    || (!enrollment.Course.IsDeleted && (enrollment.Course.IsPublished || enrollment.Course.IsEnded)));
            // The null check on enrollment?.Course comes first so the later predicates can
            // dereference Course. Where is deferred, so the filters run only when the Select below
            // is materialized by ToList.
            enrollments = enrollments?.Where(enrollment => enrollment?.Course != null && isCourseFromCourseCatalog(enrollment) && isLearnerEnrollment(enrollment) && isActiveStatus(enrollment));
            return enrollments?.Select(e => MapToCourse(e.Course, e.IsPartOfTrainingPlan, e)).ToList();
        }

        /// <summary>
        /// A null enrollment counts as inactive. Only the Active and Awaiting registration states
        /// count as active.
        /// </summary>
        private bool IsActiveCloudRegistration(CloudEnrollment enrollment)
        {
            return enrollment != null
                && (enrollment.RegistrationStatus == RegistrationStatus.Active
                    || enrollment.RegistrationStatus == RegistrationStatus.Awaiting);        
        }

        /// <summary>
        /// Enrolled and CourseCompleted count as active, and so do the pending states and
        /// CourseNotCompleted. Any other status, or a null registration, gives false.
        /// </summary>
        private bool IsActiveOnPremRegistration(OnPremRegistration registration)
        {
            if (registration == null)
                return false;

            OnPremRegistrationStatus status = (OnPremRegistrationStatus)registration.Status;
            switch (status)
            {
                case OnPremRegistrationStatus.Enrolled:
                case OnPremRegistrationStatus.CourseCompleted:
                    return true;
                default:
                    return IsPendingRegistration(status) || IsEndedRegistration(status);
            }
        }

        private bool IsEndedRegistration(OnPremRegistrationStatus status)
        {
            return status == OnPremRegistrationStatus.CourseNotCompleted;
        }

        private bool IsPendingRegistration(OnPremRegistrationStatus status)
        {
            switch (status)
            {
                case OnPremRegistrationStatus.InWaitingList:
                case OnPremRegistrationStatus.WaitForApproval:
                case OnPremRegistrationStatus.WaitCourseInCourseFlow:
                case OnPremRegistrationStatus.WaitForStartDate:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// When enrollment is null, the enrollment id is Guid.Empty and the course is marked as
        /// neither enrolled nor pending. When the enrollment is missing or its passing status is
        /// unmapped, the status falls back to NotStarted.
        /// </summary>
        private Course MapToCourse(CloudCourse course, bool isPartOfTrainingPlan, CloudEnrollment enrollment = null)
        {           
            return new Course
            {
                Name = course.Title?.Trim(),
                Description = course.Description,
                WebServiceCourseId = course.Id.ToString(),
                WebServiceEnrollmentId = enrollment == null ? new Guid() : enrollment.Id,
                Scorms = MapToScorms(course),
                Status = (enrollment == null ? null : MapToCourseStatus(enrollment.CoursePassingStatus))
                    ?? CourseStatusEnum.NotStarted,
                DefaultImage = "CloudDefaultImage.png",
                Image = course.ImageUrl,
                RedirectUrl = course.SharepointWeb?.Url,
                IsTrainingPlan = course.CourseType == CloudServiceModels.Models.CourseType.TrainingPlan,
                IsDeleted = course.IsDeleted,
                IsPublished = course.IsPublished,
                IsEnded = course.IsEnded,
                IsPending = enrollment != null && enrollment.RegistrationStatus == RegistrationStatus.Awaiting,
                IsPartOfTrainingPlan = isPartOfTrainingPlan,
                IsEnrolled = enrollment != null
            };
        }

        /// <summary>
        /// Returns a list only for a course whose content is purely SCORM. It returns null when
        /// Apps is null, when no Scorm app has scorm entries, when any scorm entry is not SCORM
        /// content, or when a learning-path or quiz app has items. Example: a Scorm app with two
        /// scorms plus a Quiz app with no quizzes yields two Scorm items.
        /// </summary>
        public List<Scorm> MapToScorms(CloudCourse course)
        {
            if (course?.Apps == null)
            {
                return null;
            }

            // Both a Scorm app and scorm entries are required. A Scorm app whose list is empty
            // counts as having no scorms, so the check at 193 returns null.
            bool hasScorms = course.Apps.Any(app => app.AppType == AppType.Scorm) && !course.Scorms.IsNullOrEmpty();
            if (hasScorms)
            {
                if (course.Scorms.Any(s => s.ContentType != CloudContentType.Scorm))
                {
                    return null;
                }
            }

            bool hasLearningModules = course.Apps.Any(app => app.AppType == AppType.LearningPath) && !course.LearningModules.IsNullOrEmpty();
            bool hasQuizzes = course.Apps.Any(app => app.AppType == AppType.Quiz) && !course.Quizzes.IsNullOrEmpty();

            if (!hasScorms || hasLearningModules || hasQuizzes)
            {
                return null;
            }

            return course.Scorms
                .Select(scorm => new Scorm
                {
                    Title = scorm.Title,
                    Description = scorm.Description,
                    ScormId = scorm.Id.ToString(),
                    Configuration = scorm.Configuration,
                    Version = scorm.Version
                })
                .ToList();
        }

        /// <summary>
        /// SingleOrDefault throws if a course holds more than one enrollment for the same login.
        /// Courses with no enrollment for this login are still mapped, but as not enrolled.
        /// </summary>
        public List<TrainingPlanCourse> MapToTrainingPlan(CloudTrainingPlanInfo trainingPlan, string accountLoginName)
        {
            return trainingPlan.Courses
                .Where(c => c.Course != null)
                .Select(c =>
                {
                    CloudEnrollment enrollment = c.Course.Enrollments?.SingleOrDefault(e => (e.UserLoginName == accountLoginName));

                    return MapToTrainingPlanCourse(c, enrollment);
                }).ToList();
        }

        #endregion

        #region Convert On-Premises
        /// <summary>
        /// Each curriculum becomes one training-plan Course that is always marked enrolled,
        /// published and not ended. A Locked curriculum gets its name extended with the
        /// prerequisite curricula that block it.
        /// </summary>
        public List<Course> MapToCourses(List<OnPremCurriculumStatus> curriculumStatuses)
        {
            List<Course> courses = new List<Course>();
            foreach (OnPremCurriculumStatus curriculumStatus in curriculumStatuses)
            {
                CourseStatusEnum trainingPlanStatus = MapToCourseStatus(curriculumStatus.CourseStatuses, curriculumStatus.Curriculum.Courses, curriculumStatus.CurriculumPrerequisiteStatuses);
                Course course = new Course
                {
                    IsTrainingPlan = true,
                    Description = curriculumStatus.Curriculum.Description,
                    Name = trainingPlanStatus == CourseStatusEnum.Locked
                        ? GetCurriculumName(curriculumStatus.Curriculum.Title, curriculumStatus.CurriculumPrerequisiteStatuses)
                        : curriculumStatus.Curriculum.Title,
                    WebServiceCourseId = curriculumStatus.Curriculum.Id.ToString(),
                    Image = "CurriculumDefaultImage.png",
                    Status = trainingPlanStatus,
                    IsDeleted = false,
                    IsPublished = true,
                    IsEnded = false,
                    IsPending = false,
                    IsEnrolled = true
                };
                courses.Add(course);
            }
            return courses;
        }

        /// <summary>
        /// Lists only the prerequisite curricula that are not yet completed. Example: title
        /// "Safety" with prerequisites A (completed), B and C gives "Safety (" +
        /// TrainingPlanLockedBy + ": B, C)".
        /// </summary>
        private string GetCurriculumName(string curriculumTitle, List<OnPremCurriculumStatus> curriculumPrerequisiteStatuses)
        {
            string curriculumNames = string.Join(", ", curriculumPrerequisiteStatuses
                .Where(c => MapToCourseStatus(c.CourseStatuses, c.Curriculum.Courses) != CourseStatusEnum.Completed)
                .Select(c => c.Curriculum.Title));
            return curriculumTitle + " (" + AppResources.TrainingPlanLockedBy + ": " + curriculumNames + ")";
        }

        /// <summary>
        /// A course's Order is its index in CoursePrerequisites, or that list's length when it is
        /// absent, which sorts unlisted courses after listed ones. Example: prerequisites [X, Y]
        /// and courses X, Y, Z give X order 0 with no prerequisite, Y order 1 with a prerequisite,
        /// and Z order 2 with no prerequisite.
        /// </summary>
        public List<TrainingPlanCourse> MapToTrainingPlan(OnPremCurriculumStatus curriculumStatus, string serviceBaseUrl)
        {
            bool hasCurriculumPrerequisiteEnabled = curriculumStatus.Curriculum.PrerequisitesEnabled;
            int lastIndex = curriculumStatus.Curriculum.CoursePrerequisites?.Count ?? 0;
            string baseUrl = GetBaseUrl(serviceBaseUrl);
            return curriculumStatus.Curriculum.Courses
                .Select(c =>
                {
                    // A course with no matching status still maps: the private MapToCourse then
                    // gives NotStarted and not enrolled.
                    OnPremCourseStatus courseStatus = curriculumStatus.CourseStatuses?.FirstOrDefault(status => status.CourseId == c.Id);

                    Course course = MapToCourse(c, baseUrl, courseStatus);

                    int indexOfCourseFromPrerequisites =
                        curriculumStatus.Curriculum.CoursePrerequisites?.FindIndex(prerequisite => prerequisite.Id == c.Id) ?? -1;

                    return new TrainingPlanCourse
                    {
                        Course = course,
                        HasPrerequisite = hasCurriculumPrerequisiteEnabled && indexOfCourseFromPrerequisites > 0,
                        Order = indexOfCourseFromPrerequisites == -1 ? lastIndex : indexOfCourseFromPrerequisites
                    };
                }).ToList();
        }

        /// <summary>
        /// Returns null when there is no status, no registration, or a registration that
        /// IsActiveOnPremRegistration rejects.
        /// </summary>
        public Course MapToCourse(OnPremCourseStatus courseStatus, string accountBaseUrl)
        {
            string baseUrl = GetBaseUrl(accountBaseUrl);

            if (courseStatus?.Registration != null && IsActiveOnPremRegistration(courseStatus.Registration))
            {
                return MapToCourse(courseStatus.Registration.Course, baseUrl, courseStatus);
            }

            return null;
        }

        /// <summary>
        /// Checks run in order: Locked if any prerequisite curriculum (evaluated without its own
        /// prerequisites) is not Completed, NotStarted for null statuses, Completed, then
        /// NotStarted or InProgress. Example: three courses with two completed statuses fails the
        /// count match, so the result is InProgress.
        /// </summary>
        public CourseStatusEnum MapToCourseStatus(List<OnPremCourseStatus> courseStatuses, List<OnPremCourse> courses,
            List<OnPremCurriculumStatus> curriculumPrerequisiteStatuses = null)
        {
            if (curriculumPrerequisiteStatuses != null
                && curriculumPrerequisiteStatuses.Any(c => MapToCourseStatus(c.CourseStatuses, c.Curriculum.Courses) != CourseStatusEnum.Completed))
            {
                return CourseStatusEnum.Locked;
            }
            if (courseStatuses == null)
            {
                return CourseStatusEnum.NotStarted;
            }
            // A null courses list never equals the count, so the result cannot be Completed. An
            // empty status list against an empty course list passes All vacuously and yields
            // Completed.
            bool coursesAreNotEqual = courseStatuses.Count != courses?.Count;
            if (courseStatuses.All(c => c.Registration.Status == (int)OnPremRegistrationStatus.CourseCompleted) && !coursesAreNotEqual)
            {
                return CourseStatusEnum.Completed;
            }
            // NotStarted here means no registration is Enrolled or CourseCompleted, for example
            // when every registration is still pending or waiting.
            if (!courseStatuses.Any(c =>
            {
                OnPremRegistrationStatus status = (OnPremRegistrationStatus)c.Registration.Status;
                return status == OnPremRegistrationStatus.Enrolled || status == OnPremRegistrationStatus.CourseCompleted;
            }))
            {
                return CourseStatusEnum.NotStarted;
            }
            return CourseStatusEnum.InProgress;
        }

        #endregion

        #region Common

        //===CloudTrainingPlanCourse

        private TrainingPlanCourse MapToTrainingPlanCourse(CloudTrainingPlanCourse course, CloudEnrollment enrollment)
        {
            // Every course reached through a cloud training plan is flagged as part of the plan.
            // Without an enrollment it gets the defaults: Guid.Empty enrollment id and NotStarted.
            return new TrainingPlanCourse
            {
                Course = enrollment != null ? MapToCourse(course.Course, true, enrollment) : MapToCourse(course.Course, true),
                HasPrerequisite = course.HasPrerequisite,
                Order = course.Order
            };
        }

        /// <summary>
        /// Unlisted passing statuses give null, and callers replace null with NotStarted.
        /// </summary>
        public CourseStatusEnum? MapToCourseStatus(CoursePassingStatus courseStatus)
        {
            switch (courseStatus)
            {
                case CoursePassingStatus.NotStarted: return CourseStatusEnum.NotStarted;
                case CoursePassingStatus.InProgress: return CourseStatusEnum.InProgress;
                case CoursePassingStatus.Completed: return CourseStatusEnum.Completed;
                default: return null;
            }
        }
        #endregion

        #region OnpremCourseStatust

        /// <summary>
        /// Computes the base URL once and skips null statuses and inactive registrations. The
        /// returned list may be empty but is never null.
        /// </summary>
        public List<Course> MapToCourses(IEnumerable<OnPremCourseStatus> courseStatuses, string serviceBaseUrl)
        {
            List<Course> courses = new List<Course>();
            string baseUrl = GetBaseUrl(serviceBaseUrl);

            foreach (OnPremCourseStatus courseStatus in courseStatuses)
            {
                if (courseStatus?.Registration != null && IsActiveOnPremRegistration(courseStatus.Registration))
                {
                    Course course = MapToCourse(courseStatus.Registration.Course, baseUrl, courseStatus);
                    courses.Add(course);
                }
            }
            return courses;
        }

        /// <summary>
        /// The pending and ended flags come from the registration status; with no registration both
        /// stay false. A course without an image URL uses the placeholder for its type, which is
        /// null for unlisted types.
        /// </summary>
        private Course MapToCourse(OnPremCourse course, string baseUrl, OnPremCourseStatus courseStatus)
        {
            string imagePlaceholder = GetDefaultCourseImage(course.Type);
            bool isPending = false;
            bool isEnded = false;
            if (courseStatus?.Registration?.Status != null)
            {
                OnPremRegistrationStatus registrationStatus = (OnPremRegistrationStatus)courseStatus.Registration.Status;
                isPending = IsPendingRegistration(registrationStatus);
                isEnded = IsEndedRegistration(registrationStatus);
            }
            return new Course
            {
                Image = string.IsNullOrEmpty(course.ImageUrl) ? imagePlaceholder : GetImageUrl(course.ImageUrl, baseUrl),
                DefaultImage = imagePlaceholder,
                Name = course.Title?.Trim(),
                Description = course.Description,
                WebServiceCourseId = course.Id.ToString(),
                Scorms = MapToScorms(course.Scorms),
                RedirectUrl = courseStatus?.Registration?.Url,
                Status = GetCourseStatus(courseStatus) ?? CourseStatusEnum.NotStarted,
                IsEnrolled = IsActiveOnPremRegistration(courseStatus?.Registration),
                IsDeleted = false,
                IsPublished = true,
                IsEnded = isEnded,
                IsPending = isPending
            };
        }

        private string GetBaseUrl(string serviceBaseUrl)
        {
            Uri uri = new Uri(serviceBaseUrl);
            return uri.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// Enrolled maps to NotStarted until any SCORM, learning-path or quiz status shows an
        /// attempt, and to InProgress after that. CourseCompleted maps to Completed, and every
        /// other status gives null.
        /// </summary>
        public CourseStatusEnum? GetCourseStatus(OnPremCourseStatus courseStatus)
        {
            if (courseStatus == null)
            {
                return null;
            }

            switch ((OnPremRegistrationStatus)courseStatus.Registration.Status)
            {
                case OnPremRegistrationStatus.Enrolled:
                    return IsNotStartedCourse(courseStatus) ? CourseStatusEnum.NotStarted : CourseStatusEnum.InProgress;
                case OnPremRegistrationStatus.CourseCompleted:
                    return CourseStatusEnum.Completed;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A null status list counts as having no attempts.
        /// </summary>
        private bool IsNotStartedCourse(OnPremCourseStatus courseStatus)
        {
            bool hasStartedScorms = courseStatus.ScormStatuses?.Any(s => s.AttemptCount > 0) ?? false;
            bool hasStartedLearningPathStatus = courseStatus.LearningPathStatuses != null && courseStatus.LearningPathStatuses.Any(s => s.AttemptCount > 0);
            bool hasStartedQuizStatus = courseStatus.QuizStatuses != null && courseStatus.QuizStatuses.Any(s => s.AttemptCount > 0);

            return !(hasStartedScorms || hasStartedLearningPathStatus || hasStartedQuizStatus);
        }

        private string GetImageUrl(string imageUrl, string serviceBaseUrl)
        {
            return serviceBaseUrl + imageUrl;
        }

        /// <summary>
        /// Returns only a file name, which is stored both as the fallback Image and as
        /// DefaultImage.
        /// </summary>
        private string GetDefaultCourseImage(AppModels.CourseType type)
        {
            switch (type)
            {
                case AppModels.CourseType.Online:
                    return "e_learning72x72.png";
                case AppModels.CourseType.OfflineClassroom:
                    return "classroom72x72.png";
                case AppModels.CourseType.OnlineClassroom:
                    return "blended72x72.png";
                case AppModels.CourseType.CourseFlow:
                    return "courseflow72x72.png";
                case AppModels.CourseType.Webinar:
                    return "webinar72x72.png";
                case AppModels.CourseType.ContentPackage:
                    return "contentpackage72x72.png";
                case AppModels.CourseType.Material:
                    return "material72x72.png";
                case AppModels.CourseType.External:
                    return "external72x72.png";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike the cloud overload, this returns an empty list rather than null when scorms is
        /// null or any package is not of the SCORM type. Configuration is serialized to a JSON
        /// string so both sources expose it as text.
        /// </summary>
        public List<Scorm> MapToScorms(List<OnPremScorm> scorms)
        {
            if (scorms == null || scorms.Any(s => s.Type != (int)OnPremScormType.SCORM))
            {
                return new List<Scorm>();
            }
            return scorms
                .Select(scorm => new Scorm
                {
                    Title = scorm.Title,
                    Description = scorm.Description,
                    ScormId = scorm.Id.ToString(),
                    HandlerUrl = scorm.HandlerUrl,
                    Configuration = JsonConvert.SerializeObject(scorm.Configuration)
                })
                .ToList();
        }
        #endregion
    }
}
