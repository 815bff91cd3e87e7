/*
 * Returns every stored SCORM entity paired with its user status, asynchronously.
 */
using Garbetro.SCORM.Entities;
using LMS.DAL.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface IScormRepository
	{
		Task<IEnumerable<Tuple<DbScorm, IScormUserStatus>>> GetAll();
	}
}
