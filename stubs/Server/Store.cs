/*
 * Part of the LMS servers' replacement under stubs/ (see README): the seed data (seed/seed.json)
 * and the rules that turn it, with the attempts the app posts, into the answers: registrations and
 * their course statuses, training plans (curricula) with their course order and prerequisites,
 * scorm statuses (attempt count, final attempt), and the registration that is completed once every
 * scorm of its course has a completed final attempt. Each posted attempt saves the registrations
 * (with their attempts and statuses) to $HOME/lms-server.json, which replaces the seed's at the
 * next start; with no such file the store starts from the seed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace LmsServer
{
    public enum RegistrationStatus
    {
        WaitForApproval = 0, CourseWasRemoved = 1, Enrolled = 2, InWaitingList = 3, CourseCompleted = 4, Canceled = 5,
        CourseNotCompleted = 6, WaitCourseInCourseFlow = 7, CertificateExpired = 8, WaitForStartDate = 9, NotStarted = 10
    }

    [Flags]
    public enum CourseType
    {
        Online = 2, OfflineClassroom = 4, OnlineClassroom = 8, CourseFlow = 16, Webinar = 32, ContentPackage = 64, Material = 128, External = 256
    }

    public class Seed
    {
        public string ServiceRoute;
        public List<Site> Sites = new List<Site>();
        public List<User> Users = new List<User>();
        public List<CloudUser> CloudUsers = new List<CloudUser>();
        public List<Course> Courses = new List<Course>();
        public List<Curriculum> Curricula = new List<Curriculum>();
    }

    public class Site
    {
        public string Domain, Type, Path, Url;
    }

    public class User
    {
        public string Login, Password, Name, Photo;
        public List<Guid> Curricula = new List<Guid>();
        public List<Registration> Registrations = new List<Registration>();
    }

    public class CloudUser
    {
        public string LoginName, Title, Email, Department;
    }

    public class Registration
    {
        public Guid Id, CourseId;
        public RegistrationStatus Status;
        public DateTime? CreatedDate, StartDate, EndDate, CompletedDate;
        public List<Attempt> Attempts = new List<Attempt>();
    }

    /// <summary>An attempt as the app posts it and as the statuses hand it back.</summary>
    public class Attempt
    {
        public Guid Id, CourseId, ScormId;
        public string LoginName, State;
        public DateTime CreationDate, ModificationDate;
        public bool? CompletionStatus, SuccessStatus;
        public double? Points, Scale, Progress, AlternateProgress;

        public Attempt Copy() => (Attempt)MemberwiseClone();
    }

    public class Course
    {
        public Guid Id;
        public string Title, Description, Category;
        public CourseType Type;
        public DateTime? StartDate, EndDate;
        public List<Scorm> Scorms = new List<Scorm>();
    }

    public class Scorm
    {
        public Guid Id;
        public string Title, Description, Package;
        public JsonObject Configuration;
    }

    public class Curriculum
    {
        public Guid Id;
        public int Key;
        public string Title, Description;
        public DateTime CreationDate;
        public bool PrerequisitesEnabled;
        public List<Guid> Courses = new List<Guid>();
        public List<Guid> CoursePrerequisites = new List<Guid>();
        public List<Guid> CurriculumPrerequisites = new List<Guid>();
    }

    public class Store
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        readonly object _lock = new object();
        readonly string _folder;
        readonly Seed _seed;
        readonly string _saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "lms-server.json");

        public Store(string folder)
        {
            _folder = folder;
            _seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(folder, "seed.json")), Json);
            foreach (var user in _seed.Users)
                foreach (var registration in user.Registrations)
                {
                    registration.Id = registration.Id == Guid.Empty ? Guid.NewGuid() : registration.Id;
                    registration.Attempts.ForEach(a => { a.CourseId = registration.CourseId; a.LoginName = user.Login; });
                }
            if (File.Exists(_saved))
            {
                var saved = JsonSerializer.Deserialize<Dictionary<string, List<Registration>>>(File.ReadAllText(_saved), Json);
                foreach (var user in _seed.Users.Where(u => saved.ContainsKey(u.Login)))
                    user.Registrations = user.Registrations.Select(r => saved[user.Login].FirstOrDefault(s => s.CourseId == r.CourseId) ?? r).ToList();
            }
        }

        public string ServiceRoute => _seed.ServiceRoute;

        public List<string> SitePaths => _seed.Sites.Where(s => s.Type == "OnPremService").Select(s => s.Path).ToList();

        public User Authenticate((string login, string password) credentials) =>
            _seed.Users.FirstOrDefault(u => string.Equals(u.Login, credentials.login, StringComparison.OrdinalIgnoreCase) && u.Password == credentials.password);

        /// <summary>Discovery: the sites registered for a domain, the on-prem ones as this server's site service address.</summary>
        public object GetSites(string domain, string origin) =>
            _seed.Sites.Where(s => string.Equals(s.Domain, domain, StringComparison.OrdinalIgnoreCase))
                .Select(s => new { s.Type, Url = s.Type == "OnPremService" ? origin + s.Path + ServiceRoute : s.Url })
                .ToList();

        public object GetCloudUser(string name)
        {
            var user = _seed.CloudUsers.FirstOrDefault(u => string.Equals(u.LoginName, name, StringComparison.OrdinalIgnoreCase));
            return user ?? new CloudUser { LoginName = name, Title = name, Email = name };
        }

        public string PhotoUrl(User user, string site) => string.IsNullOrEmpty(user.Photo) ? null : new Uri(site).AbsolutePath + "/photos/" + user.Photo;

        public object GetCourseStatuses(User user, string site)
        {
            lock (_lock)
                return user.Registrations.Select(r => CourseStatus(user, r, site)).ToList();
        }

        public object GetCourseStatus(User user, Guid courseId, string site)
        {
            lock (_lock)
            {
                var registration = user.Registrations.FirstOrDefault(r => r.CourseId == courseId);
                return registration == null ? null : CourseStatus(user, registration, site);
            }
        }

        public object GetCurriculumStatuses(User user, string site)
        {
            lock (_lock)
                return user.Curricula.Select(id => CurriculumStatus(user, FindCurriculum(id), site)).ToList();
        }

        public object GetCurriculumStatus(User user, Guid curriculumId, string site)
        {
            lock (_lock)
                return user.Curricula.Contains(curriculumId) ? CurriculumStatus(user, FindCurriculum(curriculumId), site) : null;
        }

        public object GetScorms(Guid courseId, string site)
        {
            var course = FindCourse(courseId);
            return course?.Scorms.Select(s => ScormAnswer(course, s, site)).ToList();
        }

        public object GetScormStatuses(User user, Guid courseId)
        {
            lock (_lock)
            {
                var course = FindCourse(courseId);
                var registration = user.Registrations.FirstOrDefault(r => r.CourseId == courseId);
                return course == null ? null : ScormStatuses(user, course, registration);
            }
        }

        /// <summary>
        /// Stores a posted attempt (a known id or creation time updates it) and folds it into the
        /// registration. 404: no such scorm or no registration; 423: the registration takes no
        /// attempts (pending, ended, ...), the course is locked by a prerequisite, or the scorm's
        /// MaxAttempts is used up.
        /// </summary>
        public (int, Attempt) SaveAttempt(User user, Attempt posted)
        {
            lock (_lock)
            {
                var course = FindCourse(posted.CourseId);
                var scorm = course?.Scorms.FirstOrDefault(s => s.Id == posted.ScormId);
                var registration = user.Registrations.FirstOrDefault(r => r.CourseId == posted.CourseId);
                if (scorm == null || registration == null)
                    return (404, null);
                if ((registration.Status != RegistrationStatus.Enrolled && registration.Status != RegistrationStatus.CourseCompleted)
                    || IsLocked(user, course.Id))
                    return (423, null);

                var attempts = registration.Attempts.Where(a => a.ScormId == scorm.Id).ToList();
                var stored = attempts.FirstOrDefault(a => posted.Id != Guid.Empty ? a.Id == posted.Id : a.CreationDate == posted.CreationDate);
                if (stored == null)
                {
                    var maxAttempts = (int?)scorm.Configuration?["MaxAttempts"] ?? 0;
                    if (maxAttempts > 0 && attempts.Count >= maxAttempts)
                        return (423, null);
                    stored = new Attempt { Id = posted.Id == Guid.Empty ? Guid.NewGuid() : posted.Id, CreationDate = posted.CreationDate };
                    registration.Attempts.Add(stored);
                }

                stored.CourseId = course.Id;
                stored.ScormId = scorm.Id;
                stored.LoginName = user.Login;
                stored.ModificationDate = posted.ModificationDate;
                stored.CompletionStatus = posted.CompletionStatus;
                stored.SuccessStatus = posted.SuccessStatus;
                stored.Points = posted.Points;
                stored.Scale = posted.Scale;
                stored.Progress = posted.Progress;
                stored.AlternateProgress = posted.AlternateProgress;
                stored.State = posted.State;

                if (registration.Status == RegistrationStatus.Enrolled
                    && course.Scorms.All(s => FinalAttempt(registration, s.Id)?.CompletionStatus == true))
                {
                    registration.Status = RegistrationStatus.CourseCompleted;
                    registration.CompletedDate = DateTime.UtcNow;
                }
                File.WriteAllText(_saved + ".tmp", JsonSerializer.Serialize(_seed.Users.ToDictionary(u => u.Login, u => u.Registrations), Json));
                File.Move(_saved + ".tmp", _saved, true);
                return (200, stored.Copy());
            }
        }

        public string GetPackageFolder(Guid scormId)
        {
            var scorm = _seed.Courses.SelectMany(c => c.Scorms).FirstOrDefault(s => s.Id == scormId);
            var folder = scorm == null ? null : Path.GetFullPath(Path.Combine(_folder, "packages", scorm.Package));
            return folder != null && Directory.Exists(folder) ? folder : null;
        }

        public string GetPackageFile(Guid scormId, string relativePath)
        {
            var folder = GetPackageFolder(scormId);
            if (folder == null)
                return null;
            var file = Path.GetFullPath(Path.Combine(folder, relativePath));
            return file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file) ? file : null;
        }

        public string GetPhotoFile(string name)
        {
            var file = Path.Combine(_folder, "photos", Path.GetFileName(name));
            return File.Exists(file) ? file : null;
        }

        /// <summary>A course's page on the site: what the app opens for a course that it doesn't play.</summary>
        public string GetCoursePage(Guid courseId)
        {
            var course = FindCourse(courseId);
            return course == null ? null
                : $"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(course.Title)}</title></head>"
                  + $"<body><h1>{WebUtility.HtmlEncode(course.Title)}</h1><p>{WebUtility.HtmlEncode(course.Description)}</p></body></html>";
        }

        Course FindCourse(Guid id) => _seed.Courses.FirstOrDefault(c => c.Id == id);

        Curriculum FindCurriculum(Guid id) => _seed.Curricula.First(c => c.Id == id);

        static Attempt FinalAttempt(Registration registration, Guid scormId) =>
            registration?.Attempts.Where(a => a.ScormId == scormId).OrderBy(a => a.CreationDate).LastOrDefault();

        bool IsCompleted(User user, Guid courseId) =>
            user.Registrations.Any(r => r.CourseId == courseId && r.Status == RegistrationStatus.CourseCompleted);

        /// <summary>A course is locked while a training plan of the user holding it is locked by an unfinished plan, or while the course before it in a plan with prerequisites is not completed.</summary>
        bool IsLocked(User user, Guid courseId) =>
            user.Curricula.Select(FindCurriculum).Where(c => c.Courses.Contains(courseId)).Any(c =>
            {
                var index = c.CoursePrerequisites.IndexOf(courseId);
                return c.CurriculumPrerequisites.Any(p => !FindCurriculum(p).Courses.All(id => IsCompleted(user, id)))
                       || (c.PrerequisitesEnabled && index > 0 && !IsCompleted(user, c.CoursePrerequisites[index - 1]));
            });

        string CoursePageUrl(Course course, string site) => site + "/courses/" + course.Id;

        object CourseAnswer(Course course, string site) => new
        {
            course.Type,
            course.Category,
            course.Description,
            course.EndDate,
            course.Id,
            Scorms = course.Scorms.Select(s => ScormAnswer(course, s, site)).ToList(),
            course.StartDate,
            course.Title,
            ImageUrl = (string)null,
            RedirectUrl = CoursePageUrl(course, site)
        };

        object ScormAnswer(Course course, Scorm scorm, string site)
        {
            var configuration = (JsonObject)JsonNode.Parse(scorm.Configuration?.ToJsonString() ?? "{}");
            configuration["ScormId"] = scorm.Id.ToString();
            return new
            {
                CourseId = course.Id,
                scorm.Description,
                scorm.Id,
                scorm.Title,
                HandlerUrl = new Uri(site).AbsolutePath + "/scorm/" + scorm.Id,
                Type = 0,
                Configuration = configuration
            };
        }

        object ScormStatuses(User user, Course course, Registration registration) =>
            course.Scorms.Select(s => new
            {
                CourseId = course.Id,
                ScormId = s.Id,
                LoginName = user.Login,
                AttemptCount = registration?.Attempts.Count(a => a.ScormId == s.Id) ?? 0,
                FinalAttempt = FinalAttempt(registration, s.Id)?.Copy()
            }).ToList();

        object CourseStatus(User user, Registration registration, string site)
        {
            var course = FindCourse(registration.CourseId);
            return new
            {
                LearningPathStatuses = new object[0],
                QuizStatuses = new object[0],
                ScormStatuses = ScormStatuses(user, course, registration),
                Registration = new
                {
                    Status = (int)registration.Status,
                    registration.CompletedDate,
                    registration.CreatedDate,
                    CourseID = course.Id,
                    registration.EndDate,
                    registration.Id,
                    Name = course.Title,
                    registration.StartDate,
                    StatusDetails = registration.Status.ToString(),
                    Url = CoursePageUrl(course, site),
                    Course = CourseAnswer(course, site)
                },
                CourseId = course.Id,
                LoginName = user.Login
            };
        }

        object CurriculumAnswer(Curriculum curriculum, string site) => new
        {
            curriculum.Description,
            curriculum.Id,
            IsPublished = true,
            curriculum.Title,
            curriculum.PrerequisitesEnabled,
            curriculum.CreationDate,
            curriculum.Key,
            Courses = curriculum.Courses.Select(id => CourseAnswer(FindCourse(id), site)).ToList(),
            CoursePrerequisites = curriculum.CoursePrerequisites.Select(id => CourseAnswer(FindCourse(id), site)).ToList(),
            CurriculumPrerequisites = curriculum.CurriculumPrerequisites.Select(id => CurriculumAnswer(FindCurriculum(id), site)).ToList()
        };

        object CurriculumStatus(User user, Curriculum curriculum, string site)
        {
            Func<IEnumerable<Guid>, object> statuses = ids => user.Registrations.Where(r => ids.Contains(r.CourseId))
                .Select(r => CourseStatus(user, r, site)).ToList();
            return new
            {
                CoursePrerequisiteStatuses = statuses(curriculum.CoursePrerequisites),
                CurriculumPrerequisiteStatuses = curriculum.CurriculumPrerequisites.Select(id => CurriculumStatus(user, FindCurriculum(id), site)).ToList(),
                CourseStatuses = statuses(curriculum.Courses),
                Curriculum = CurriculumAnswer(curriculum, site),
                CurriculumId = curriculum.Id,
                LoginName = user.Login
            };
        }
    }
}
