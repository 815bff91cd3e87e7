/*
 * Stores courses, training plans, SCORM packages, attempts and accounts through one SQLite
 * connection, while the password, a version marker and the saved language are kept in secure
 * storage. Most queries are scoped to the account whose IsActive flag is set, found with First
 * (which throws when no account is active) or with FirstOrDefault. Every database call runs under
 * one static lock, and because Monitor locks are reentrant, SaveAccount can call Logout while
 * already holding it. Inserts rely on Insert writing the generated auto-increment key back to the
 * object, so parent rows are inserted before the child rows that need their ids.
 */
using Garbetro.SCORM.Engine;
using LMS.DAL.Entities;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using LMS.Interfaces;
using LMS.Helpers;

namespace LMS.DAL
{
    public class DbRepository : IDbRepository
    {
        /// <summary>
        /// Static, so all repository instances share it and every call on the connection is
        /// serialized.
        /// </summary>
        private static readonly object LockObject = new object();
        private readonly ISecureStorage _secureStorage;
        private readonly global::SQLite.SQLiteConnection _db;

        /// <summary>
        /// Secure-storage key for a single password slot, so storing a new account's password
        /// replaces any earlier one.
        /// </summary>
        private const string PasswordStorageConst = "PasswordLMS";
        private const string IsUpdatedVersionConst = "IsUpdatedVersion3LMS";
        private const string SavedLanguageConst = "SavedLanguageLMS";


        #region Constructor

        /// <summary>
        /// The connection is opened once and the tables are ensured here, so any method can be used
        /// right after construction.
        /// </summary>
        public DbRepository(ISQLite sqlite, ISecureStorage secureStorage)
        {
            _secureStorage = secureStorage;
            _db = sqlite.GetConnection();
            CreateTables();
        }

        /// <summary>
        /// CreateTable only creates a table when it is missing, so running this on every
        /// construction and again after DropDatabase leaves existing data alone.
        /// </summary>
        private void CreateTables()
        {
            lock (LockObject)
            {
                _db.CreateTable<DbCourse>();
                _db.CreateTable<DbScorm>();
                _db.CreateTable<Account>();
                _db.CreateTable<DbAttempt>(); 
                _db.CreateTable<DbTrainingPlanCourse>();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Throws from First when no account is active. Training plans share this table, so
        /// enrolled plan rows are returned along with courses.
        /// </summary>
        public List<DbCourse> GetAllCourses()
        {
            lock (LockObject)
            {
                var currentAccount = _db.Table<Account>().First(a => a.IsActive);
                var coursesFromDb = _db.Table<DbCourse>().Where(c => c.AccountId == currentAccount.Id && c.IsEnrolled);
                return coursesFromDb.ToList();
            }
        }

        public List<DbScorm> GetAllScorms(int courseId)
        {
            lock (LockObject)
            {
                var scormFromDb = _db.Table<DbScorm>().Where(c => c.CourseId == courseId);
                return scormFromDb.ToList();
            }
        }

        /// <summary>
        /// The course is inserted first so its generated Id can become each package's CourseId; the
        /// passed objects are changed in place, and a null scorms list saves the course alone.
        /// </summary>
        public int SaveCourse(DbCourse dbCourse, IEnumerable<DbScorm> scorms)
        {
            lock (LockObject)
            {
                _db.Insert(dbCourse);
                var courseId = dbCourse.Id;

                if (scorms != null)
                {
                    foreach (var dbScorm in scorms)
                    {
                        dbScorm.CourseId = courseId;
                        _db.Insert(dbScorm);
                    }
                }
                _db.Commit();
                return courseId;
            }
        }

        /// <summary>
        /// Inserts copies: first the plan row, then for each entry its course copy, that course's
        /// packages and a link row joining the two ids. The caller's entries get TrainingPlanId and
        /// CourseId set, but their Course objects keep their old Id. Example: plan inserted as 10
        /// and first course as 11 gives link row (10, 11).
        /// </summary>
        public int SaveTrainingPlan(DbCourse trainingPlan, List<TrainingPlanCourse> trainingPlanCourses)
        {
            lock (LockObject)
            {
                // The copy constructor also copies Id, but Insert replaces it with the generated
                // auto-increment key.
                var dbTrainingPlan = new DbCourse(trainingPlan);
                _db.Insert(dbTrainingPlan);
                var trainingPlanId = dbTrainingPlan.Id;
                if (trainingPlanCourses != null)
                {
                    foreach (var trainingPlanCourse in trainingPlanCourses)
                    {
                        var dbCourse = new DbCourse(trainingPlanCourse.Course);
                        _db.Insert(dbCourse);
                        var courseId = dbCourse.Id;

                        var scorms = trainingPlanCourse.Course.Scorms;
                        if (scorms != null)
                        {
                            foreach (var dbScorm in scorms)
                            {
                                dbScorm.CourseId = courseId;
                                // Only a copy is inserted, so the original package object gets its
                                // CourseId changed but not its Id.
                                _db.Insert(new DbScorm(dbScorm));
                            }

                        }
                        trainingPlanCourse.TrainingPlanId = trainingPlanId;
                        trainingPlanCourse.CourseId = courseId;
                        _db.Insert(new DbTrainingPlanCourse(trainingPlanCourse));
                    }
                }
                _db.Commit();
                return trainingPlanId;
            }
        }

        public void UpdateOpenCourseInAppSetting(bool value)
        {
            lock (LockObject)
            {
                var currentAccount = _db.Table<Account>().First(a => a.IsActive);
                currentAccount.OpenCourseInApp = value;
                _db.Update(currentAccount);
            }
        }

        public void UpdateCourse(DbCourse dbCourse)
        {
            lock (LockObject)
            {
                _db.Update(dbCourse);
            }
        }


        public int SaveAttempt(DbAttempt lastAttempt)
        {
            lock (LockObject)
            {
                _db.Insert(lastAttempt);
                _db.Commit();
                return lastAttempt.Id;
            }
        }

        /// <summary>
        /// A null attemptId clears the link, while a null attemptsCount keeps the current count;
        /// e.g. (4, 17) sets LastAttemptId to 17 and leaves AttemptCount unchanged. Expects the
        /// package row to exist.
        /// </summary>
        public void UpdateScormLastAttempt(int scormId, int? attemptId, int? attemptsCount = null)
        {
            lock (LockObject)
            {
                var scorm = _db.Table<DbScorm>().FirstOrDefault(a => a.Id == scormId);
                scorm.LastAttemptId = attemptId;
                scorm.AttemptCount = attemptsCount ?? scorm.AttemptCount;
                _db.Update(scorm);
            }
        }

        /// <summary>
        /// Deactivates only the first active account found; nothing fails when no account is
        /// active.
        /// </summary>
        public void Logout()
        {
            lock (LockObject)
            {
                if (_secureStorage.Contains(PasswordStorageConst))
                {
                    _secureStorage.Delete(PasswordStorageConst);
                }

                var currentAccount = _db.Table<Account>().FirstOrDefault(a => a.IsActive);

                if (currentAccount != null)
                {
                    currentAccount.IsActive = false;
                    _db.Update(currentAccount);
                }
            }
        }

        /// <summary>
        /// Returns null without querying courses when no account is active; GetActiveAccount also
        /// loads the stored password into that account object.
        /// </summary>
        public DbCourse GetCourseByWebServiceId(string id)
        {
            var currentAccount = GetActiveAccount();
            if (currentAccount == null)
            {
                return null;
            }
            lock (LockObject)
            {
                return _db.Table<DbCourse>().FirstOrDefault(c => c.AccountId == currentAccount.Id && c.WebServiceCourseId == id);
            }
        }

        /// <summary>
        /// The password is set only on the returned object and is never written back to the table.
        /// </summary>
        public Account GetActiveAccount()
        {
            lock (LockObject)
            {
                var account = _db.Table<Account>().FirstOrDefault(a => a.IsActive);
                var hasPassword = _secureStorage.Contains(PasswordStorageConst);
                if (account != null && hasPassword)
                {
                    account.Password = _secureStorage.Retrieve(PasswordStorageConst).GetString();
                }
                return account;
            }
        }

        /// <summary>
        /// Logout must run first, because it deletes the stored password and would otherwise remove
        /// the one stored just below. For OnPremService the password moves to secure storage and
        /// the column is nulled before saving; other service types keep it in the table.
        /// </summary>
        public void SaveAccount(Account account)
        {
            lock (LockObject)
            {
                Logout();
                if (account.WebServiceType == WebServiceTypeEnum.OnPremService)
                {
                    _secureStorage.Store(PasswordStorageConst, account.Password.GetBytes());
                    account.Password = null;
                }
                // A row with the same login and service type is overwritten in full under its Id,
                // returning before Commit; otherwise a new row is inserted. IsActive is written as
                // the caller set it.
                var accountFromDb = _db.Table<Account>().FirstOrDefault(a => a.Login == account.Login && a.WebServiceType == account.WebServiceType);
                if (accountFromDb != null)
                {
                    account.Id = accountFromDb.Id;
                    _db.Update(account);
                    return;
                }
                _db.Insert(account);
                _db.Commit();
            }
        }

        /// <summary>
        /// Attempts leave this list when SetSynchronizeAttempt marks them and return to it on each
        /// UpdateAttempt call.
        /// </summary>
        public List<DbAttempt> GetNotSynchronizedAttempts()
        {
            lock (LockObject)
            {
                var currentAccount = _db.Table<Account>().First(a => a.IsActive);
                return _db.Table<DbAttempt>().Where(c => c.AccountId == currentAccount.Id && !c.IsSyncronized).ToList();
            }
        }

        public void SetSynchronizeAttempt(int id)
        {
            lock (LockObject)
            {
                var attempt = _db.Table<DbAttempt>().FirstOrDefault(a => a.Id == id);
                attempt.IsSyncronized = true;
                _db.Update(attempt);
            }
        }

        public string GetScormConfiguration(int scormId)
        {
            lock (LockObject)
            {
                return _db.Table<DbScorm>().FirstOrDefault(a => a.Id == scormId).Configuration;
            }
        }

        /// <summary>
        /// An empty or null newState keeps the saved state, and a null result keeps every result
        /// field. Progress and AlternateProgress are only overwritten when they have values, but
        /// CompletionStatus, SuccessStatus, Scale and Points are copied even when null; e.g.
        /// Progress null with Points 80 keeps the old Progress and stores 80.
        /// </summary>
        public void UpdateAttempt(int attemptId, string newState, AttemptResult result)
        {
            lock (LockObject)
            {
                var scormAttempt = _db.Table<DbAttempt>().FirstOrDefault(a => a.Id == attemptId);
                if (!string.IsNullOrEmpty(newState))
                {
                    scormAttempt.State = newState;
                }

                if (result != null)
                {
                    scormAttempt.CompletionStatus = result.CompletionStatus;
                    scormAttempt.SuccessStatus = result.SuccessStatus;
                    scormAttempt.Scale = result.Scale;
                    if (result.AlternateProgress.HasValue)
                        scormAttempt.AlternateProgress = result.AlternateProgress;
                    if (result.Progress.HasValue)
                        scormAttempt.Progress = result.Progress;
                    scormAttempt.Points = result.Points;
                }

                // Every call stamps the UTC time and marks the attempt unsynchronized, even when
                // nothing else changed.
                scormAttempt.ModifiedAt = DateTime.UtcNow;
                scormAttempt.IsSyncronized = false;
                _db.Update(scormAttempt);
            }
        }

        /// <summary>
        /// Returns null when the package has no LastAttemptId; the package row itself must exist.
        /// </summary>
        public DbAttempt GetLastAttempt(int scormId)
        {
            lock (LockObject)
            {
                var scorm = _db.Table<DbScorm>().FirstOrDefault(a => a.Id == scormId);
                DbAttempt dbAttempt = null;
                if (scorm.LastAttemptId.HasValue)
                {
                    dbAttempt = _db.Table<DbAttempt>().FirstOrDefault(a => a.Id == scorm.LastAttemptId.Value);
                }
                return dbAttempt;
            }

        }

        public DbScorm GetScormById(int scormId)
        {
            lock (LockObject)
            {
                return _db.Table<DbScorm>().FirstOrDefault(a => a.Id == scormId);
            }
        }

        public DbCourse GetCourseById(int courseId)
        {
            lock (LockObject)
            {
                return _db.Table<DbCourse>().FirstOrDefault(a => a.Id == courseId);
            }
        }

        /// <summary>
        /// Skips the write when the course is missing or already has this status.
        /// </summary>
        public void UpdateCourseState(int courseId, CourseStatusEnum status)
        {
            lock (LockObject)
            {
                var course = _db.Table<DbCourse>().FirstOrDefault(a => a.Id == courseId);
                if (course != null && course.Status != status)
                {
                    course.Status = status;
                    _db.Update(course);
                }
            }
        }

        /// <summary>
        /// Children are deleted before the course: first the training plan link (only when the
        /// course is flagged as a plan member), then, for each package, the single attempt its
        /// LastAttemptId points to, then the package itself. First throws when the course or a
        /// referenced attempt is missing.
        /// </summary>
        public void RemoveCourse(int courseId)
        {
            lock (LockObject)
            {
                var course = _db.Table<DbCourse>().First(a => a.Id == courseId);
                if (course.IsPartOfTrainingPlan)
                {
                    var dbTrainingPlanCourse =
                        _db.Table<DbTrainingPlanCourse>().FirstOrDefault(a => a.CourseId == courseId);
                    if (dbTrainingPlanCourse != null)
                    {
                        _db.Delete(dbTrainingPlanCourse);
                    }
                }

                foreach (var scorm in _db.Table<DbScorm>().Where(s => s.CourseId == courseId))
                {
                    if (scorm.LastAttemptId != null)
                    {
                        var attempt = _db.Table<DbAttempt>().First(a => a.Id == scorm.LastAttemptId.Value);
                        _db.Delete(attempt);
                    }
                    _db.Delete(scorm);
                }
                _db.Delete(course);
            }
        }

        public DbAttempt GetAttempt(int attemptId)
        {
            lock (LockObject)
            {
                return _db.Table<DbAttempt>().FirstOrDefault(a => a.Id == attemptId);
            }
        }

        public void UpdateScormConfiguration(int scormId, string configuration)
        {
            lock (LockObject)
            {
                var scorm = _db.Table<DbScorm>().FirstOrDefault(a => a.Id == scormId);
                scorm.Configuration = configuration;
                _db.Update(scorm);
            }
        }

        /// <summary>
        /// LastOrDefault runs in memory over rows returned with no explicit ordering, so the match
        /// is the last one enumerated, from any account.
        /// </summary>
        public DbAttempt GetLastAttempt(string webServiceScormId)
        {
            lock (LockObject)
            {
                return _db.Table<DbAttempt>().LastOrDefault(a => a.WebServiceScormId == webServiceScormId);
            }
        }

        /// <summary>
        /// Looks at every account, active or not, and picks the one with the latest LoginTime;
        /// returns null when the table is empty.
        /// </summary>
        public Account GetLastUserAccount()
        {
            lock (LockObject)
            {
                return _db.Table<Account>().OrderByDescending(a => a.LoginTime).FirstOrDefault();
            }
        }

        /// <summary>
        /// Matches on login only, ignoring the service type.
        /// </summary>
        public Account GetAccountByLogin(string name)
        {
            lock (LockObject)
            {
                return _db.Table<Account>().FirstOrDefault(a => a.Login == name);
            }
        }

        /// <summary>
        /// Runs only while the marker key is absent: it logs out, drops and recreates all five
        /// tables, then stores the marker. Each step takes the lock separately. The language key is
        /// untouched, so a saved language survives.
        /// </summary>
        public void UpdateVersion()
        {
            if (_secureStorage.Contains(IsUpdatedVersionConst)) { return; }
            Logout();
            DropDatabase();
            CreateTables();
            _secureStorage.Store(IsUpdatedVersionConst, "2.0".GetBytes());
        }

        public string GetSavedLanguage()
        {
            if (!_secureStorage.Contains(SavedLanguageConst))
                return null;
            return _secureStorage.Retrieve(SavedLanguageConst).GetString();
        }

        public void SaveLanguage(string languageCode)
        {
            _secureStorage.Store(SavedLanguageConst, languageCode.GetBytes());
        }

        public void UpdateLicense(bool license)
        {
            lock (LockObject)
            {
                var account = _db.Table<Account>().FirstOrDefault(a => a.IsActive);
                account.IsLicenseAcivated = license;
                _db.Update(account);
            }
        }

        /// <summary>
        /// The read and the increment happen under one lock, so concurrent increments through this
        /// class are not lost; First throws when the package is missing.
        /// </summary>
        public void IncrementAttemptsCount(int dbScormId)
        {
            lock (LockObject)
            {
                var dbScorm = _db.Table<DbScorm>().First(s => s.Id == dbScormId);
                dbScorm.AttemptCount++;
                _db.Update(dbScorm);
            }
        }


        /// <summary>
        /// The Order column is not applied; rows come back in query order.
        /// </summary>
        public List<DbTrainingPlanCourse> GetTrainingPlanCourses(int trainingPlanId)
        {
            lock (LockObject)
            {
                var trainingPlanCoursesFromDb = _db.Table<DbTrainingPlanCourse>().Where(c => c.TrainingPlanId == trainingPlanId);
                return trainingPlanCoursesFromDb.ToList();
            }
        }



        /// <summary>
        /// The join runs in memory over every course row of any account; an id with no row yields
        /// nothing, and a repeated id yields its web id twice. E.g. [3, 8, 99] with rows 3 and 8
        /// present gives two ids.
        /// </summary>
        public List<string> GetCourseWebServiceIds(List<int> downloadedIds)
        {
            lock (LockObject)
            {
                return (from course in _db.Table<DbCourse>()
                        join id in downloadedIds on (course.Id) equals id
                        select course.WebServiceCourseId).ToList();
            }

        }


        public int SaveTrainingPlanCourse(DbTrainingPlanCourse dbCourse)
        {
            lock (LockObject)
            {
                _db.Insert(dbCourse);
                _db.Commit();
                return dbCourse.Id;
            }
        }

        public DbTrainingPlanCourse GetTrainingPlanCourseByCourseId(int courseId)
        {
            lock (LockObject)
            {
                return _db.Table<DbTrainingPlanCourse>().FirstOrDefault(c => c.CourseId == courseId);
            }
        }

        /// <summary>
        /// Maps each of the active account's plans by WebServiceCourseId to the web ids of its
        /// linked courses; e.g. plan "P" linked to rows 5 and 7 with web ids "A" and "B" gives
        /// {"P": ["A","B"]}. Add throws when two plans share a web id.
        /// </summary>
        public Dictionary<string, IEnumerable<string>> GetTrainingPlansMapping()
        {
            lock (LockObject)
            {
                var importedTrainingPlansToCourses = new Dictionary<string, IEnumerable<string>>();

                var currentAccount = _db.Table<Account>().First(a => a.IsActive);
                var trainingPlans = _db.Table<DbCourse>().Where(c => c.AccountId == currentAccount.Id && c.IsTrainingPlan);

                foreach (var trainingPlan in trainingPlans)
                {
                    var trainingPlanCourses = _db.Table<DbTrainingPlanCourse>().Where(c => c.TrainingPlanId == trainingPlan.Id).ToList();


                    var courseWebServiceIds = (from course in _db.Table<DbCourse>()
                                       join planCourse in trainingPlanCourses on (course.Id) equals planCourse.CourseId
                                       select course.WebServiceCourseId).ToList();

                    importedTrainingPlansToCourses.Add(trainingPlan.WebServiceCourseId, courseWebServiceIds);
                }
                return importedTrainingPlansToCourses;
            }
        }

        /// <summary>
        /// Also drops the accounts table, so every stored account is lost; UpdateVersion recreates
        /// the tables right after.
        /// </summary>
        private void DropDatabase()
        {
            lock (LockObject)
            {
                _db.DropTable<DbCourse>();
                _db.DropTable<DbScorm>();
                _db.DropTable<Account>();
                _db.DropTable<DbAttempt>();
                _db.DropTable<DbTrainingPlanCourse>();
            }
        }

        /// <summary>
        /// Returns only State, or null when there is no LastAttemptId; a set LastAttemptId must
        /// point to an existing attempt.
        /// </summary>
        public string GetLastAttemptState(int scormId)
        {
            lock (LockObject)
            {
                var scorm = _db.Table<DbScorm>().FirstOrDefault(a => a.Id == scormId);
                string state = null;
                if (scorm.LastAttemptId.HasValue)
                {
                    var attempt = _db.Table<DbAttempt>().FirstOrDefault(a => a.Id == scorm.LastAttemptId.Value);
                    state = attempt.State;
                }
                return state;
            }

        }

        #endregion
    }

}
