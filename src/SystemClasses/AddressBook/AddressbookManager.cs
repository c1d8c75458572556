/*
 * Keeps each user's address book in SQL Server and exposes it as groups, recipients and the
 * membership rows that link them, plus a quick-pick string and CSV-in-ZIP exports. Every query
 * goes through MainSystem.Context.Databases with the user id bound as @UserId. Readers are
 * consumed inside callbacks passed to ExecuteReader, which fill local variables that the method
 * then returns. A recipient's groups travel as one comma-separated name string, turned into one
 * SQL parameter per name on writes. Deleting a group or a membership also removes any of the
 * user's recipients left with no group. Each export writes one CSV per list into a per-user temp
 * folder, zips those files, reads the zip back into memory and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SMSCenter.SystemClasses.Services;
using ICSharpCode.SharpZipLib.Zip;
using SMSCenter.Users;

namespace SMSCenter.SystemClasses.AddressBook
{
    /// <summary>
    /// Declares no fields, so calls share no state between them and work only through the shared
    /// database context.
    /// </summary>
    public class AddressbookManager : ServiceBase
    {
        public AddressbookManager() { }

        /// <summary>
        /// Maps the current row of a reader that is already positioned on a row, so the caller must
        /// have called Read and got true. Text and flag columns are cast directly, so a DBNull in
        /// any of them raises InvalidCastException. Only BirthDate and MarriedDate are checked for
        /// null.
        /// </summary>
        public Recipient getRecipientFromReader(SqlDataReader reader)
        {
            Recipient tmp_recipient = new Recipient();

            tmp_recipient.RecipientId = (int)reader["RecipientId"];
            tmp_recipient.Name = (string)reader["Name"];
            tmp_recipient.Surname = (string)reader["SurName"];
            tmp_recipient.Company = (string)reader["Company"];
            tmp_recipient.GsmNumber = (string)reader["GsmNumber"];
            tmp_recipient.GsmNumber2 = (string)reader["GsmNumber2"];
            tmp_recipient.GsmNumber3 = (string)reader["GsmNumber3"];
            tmp_recipient.Email = (string)reader["Email"];
            tmp_recipient.Telephone = (string)reader["Telephone"];
            // The column holds an int that is cast to the enum. A number with no named Gender
            // member still casts without error.
            tmp_recipient.Gender = (Gender)(int)reader["Gender"];
            // A NULL date leaves the property at the value Recipient gives it. InsertRecipient and
            // UpdateRecipient turn DateTime.MinValue back into SQL NULL, so a default of MinValue
            // round-trips as NULL.
            if (reader["BirthDate"] != DBNull.Value)
            {
                tmp_recipient.BirthDate = (DateTime)reader["BirthDate"];
            }

            if (reader["MarriedDate"] != DBNull.Value)
            {
                tmp_recipient.MarriedDate = (DateTime)reader["MarriedDate"];
            }

            tmp_recipient.Country = (string)reader["Country"];
            tmp_recipient.City = (string)reader["City"];
            tmp_recipient.Area = (string)reader["Area"];
            tmp_recipient.Address = (string)reader["Address"];
            tmp_recipient.Notice = (string)reader["Notice"];
            tmp_recipient.IsQuick = (bool)reader["IsQuick"];
            tmp_recipient.IsActive = (bool)reader["IsActive"];

            tmp_recipient.Custom1 = (string)reader["Custom1"];
            tmp_recipient.Custom2 = (string)reader["Custom2"];
            tmp_recipient.Custom3 = (string)reader["Custom3"];
            tmp_recipient.Custom4 = (string)reader["Custom4"];
            tmp_recipient.Custom5 = (string)reader["Custom5"];
            tmp_recipient.Custom6 = (string)reader["Custom6"];
            tmp_recipient.Custom7 = (string)reader["Custom7"];
            tmp_recipient.Custom8 = (string)reader["Custom8"];
            tmp_recipient.Custom9 = (string)reader["Custom9"];
            tmp_recipient.Custom10 = (string)reader["Custom10"];


            return tmp_recipient;
        }


        /// <summary>
        /// Matches the name exactly as the database collation compares strings. UpdateGroup and
        /// InsertGroup use this to reject duplicate names.
        /// </summary>
        public bool IsGroupExist(int userId, string groupName)
        {
            string qry =
            @"SELECT GroupId FROM AddressbookGroups WHERE UserId=@UserId AND GroupName=@GroupName";


            // ExecuteScalar returns null when no row matches, so any matching GroupId, even 0,
            // counts as existing.
            return MainSystem.Context.Databases.System.ExecuteScalar(qry, CommandType.Text, new SqlParameter("@UserId", userId), new SqlParameter("@GroupName", groupName)) != null;
        }
        /// <summary>
        /// Builds the comma-joined name list inside SQL and reads names from AddressList, not from
        /// AddressbookGroups as the other group methods do. Each name is appended after a comma and
        /// the leading comma is cut off. Example: names B and A in ORDER BY give ",A,B", and
        /// SUBSTRING from position 2 returns "A,B". A user with no lists gets "".
        /// </summary>
        public string GetGroups(int userId)
        {
            string qry =
            @"
				declare @GroupNames varchar(max);
				SET @GroupNames='';
				SELECT @GroupNames=@GroupNames+','+ListName FROM AddressList
				WHERE UserID=@UserId
				ORDER BY ListName;
				IF(LEN(@GroupNames)=0) SELECT ''
				ELSE SELECT SUBSTRING(@GroupNames,2,LEN(@GroupNames)-1)
				";

            // Both branches of the batch select a string, so the cast holds, and the no-list case
            // yields "" rather than null.
            return (string)MainSystem.Context.Databases.System.ExecuteScalar(qry, CommandType.Text, new SqlParameter("@UserId", userId));
        }
        /// <summary>
        /// Returns a Group whose CountActive and CountPassive are counted over the LEFT JOIN of
        /// members and recipients. An empty name gives account-wide totals; a name gives that one
        /// group.
        /// </summary>
        public Group GetGroup(int userId, string groupName)
        {
            string qry;

            // With no group name, the query reports GroupId -1 and empty name and comment. It
            // has no GROUP BY, so the reader gets one row with the totals over all groups, even
            // when the user has none.
            if (string.IsNullOrEmpty(groupName))
            {
                // A group with no members still adds one joined row whose IsActive is NULL, and
                // COUNT counts that row in neither column. A recipient who belongs to two groups
                // is counted once per group in these totals.
                qry =
                @"
                SELECT
                    -1 as GroupId,
	                '' as GroupName,
                    '' as GroupComment ,                
	                null as CreateDate,
                    null as UpdateDate,
                    COUNT(CASE IsActive WHEN 0 THEN Null WHEN 1 THEN 1 END) as CountActive,
                    COUNT(CASE IsActive WHEN 0 THEN 1 WHEN 1 THEN null END)	as CountPassive,
					null AS DynamicSqlXml
                FROM
                    AddressbookGroups g
                    LEFT JOIN AddressbookMembers m ON (g.GroupId=m.GroupId)
                    LEFT JOIN AddressbookRecipients r ON (m.recipientId=r.RecipientId)
                WHERE
                    g.UserId=@UserId 
                ";
            }
            else
            {
                // DynamicSqlXml is not in the GROUP BY list, so it is read through a correlated
                // subquery on the same GroupId.
                qry =
                @"
                SELECT
                    g.GroupId,
	                g.GroupName,
                    g.GroupComment,                
	                g.CreateDate,
                    g.UpdateDate,
                    COUNT(CASE IsActive WHEN 0 THEN Null WHEN 1 THEN 1 END) as CountActive,
                    COUNT(CASE IsActive WHEN 0 THEN 1 WHEN 1 THEN null END)	as CountPassive,
			(SELECT DynamicSqlXml FROM AddressbookGroups WHERE GroupId=g.GroupId) AS DynamicSqlXml
                FROM
                    AddressbookGroups g
                    LEFT JOIN AddressbookMembers m ON (g.GroupId=m.GroupId)
                    LEFT JOIN AddressbookRecipients r ON (m.recipientId=r.RecipientId)
                WHERE
                    g.UserId=@UserId AND g.GroupName=@GroupName
                GROUP BY
                    g.GroupId,g.GroupName,g.GroupComment,g.CreateDate,g.UpdateDate
                ";
            }
            Group grp = null;
            // @GroupName is bound in both branches even though the all-groups query does not use
            // it.
            MainSystem.Context.Databases.System.ExecuteReader(qry,
                CommandType.Text, CommandBehavior.Default,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@GroupName", groupName) },
                reader =>
                {
                    // Only the named query can return no rows, when the group is missing for this
                    // user. The aggregate query with no GROUP BY always returns a row.
                    if (!reader.Read())
                    {
                        throw new ApplicationException(string.Format("User's({0}) group '{1}' not found.", userId, groupName));
                    }

                    grp = new Group();
                    grp.Id = (int)reader["GroupId"];
                    grp.Name = (string)reader["GroupName"];
                    grp.Comment = (string)reader["GroupComment"];
                    // A NULL date becomes DateTime.MinValue, which is always the case for the
                    // all-groups row.
                    grp.CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"];
                    grp.UpdateDate = reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["UpdateDate"];
                    // COUNT returns an int in SQL Server, which is what makes the direct cast
                    // valid.
                    grp.CountActive = (int)reader["CountActive"];
                    grp.CountPassive = (int)reader["CountPassive"];
                    // A NULL XML value is passed on as a null string.
                    grp.DynamicSqlXml = reader["DynamicSqlXml"] == DBNull.Value ? null : (string)reader["DynamicSqlXml"];

                });
            // When the method returns, grp is never null, because the callback throws whenever it
            // cannot build a group.
            return grp;
        }
        /// <summary>
        /// Works like IsGroupExist but returns the id and throws ApplicationException when no row
        /// matches, rather than returning a sentinel value.
        /// </summary>
        public int GetGroupId(int userId, string groupName)
        {
            string qry =
                @"SELECT GroupId from AddressbookGroups WHERE UserId=@UserId AND GroupName=@GroupName";

            object obj = MainSystem.Context.Databases.System.ExecuteScalar(qry, CommandType.Text,
                                               new SqlParameter("@UserId", userId),
                                               new SqlParameter("@GroupName", groupName)
                                             );
            if (obj == null)
            {
                throw new ApplicationException(string.Format("User's({0}) group '{1}' not found.", userId, groupName));
            }
            return (int)obj;

        }
        /// <summary>
        /// targetGroupName picks the row to change and groupName is its new name. The duplicate
        /// check runs only on a rename, because a group kept at its own name would otherwise find
        /// itself. Example: "A" to "A" skips the check, while "A" to "B" throws when B already
        /// exists. A target name that matches no row updates nothing and raises no error.
        /// </summary>
        public void UpdateGroup(int userId, string targetGroupName, string groupName, string groupComment, string dynamicSqlXml)
        {
            if (targetGroupName != groupName && IsGroupExist(userId, groupName))
            {
                throw new ApplicationException(string.Format("New groupName '{0}' already exist.", groupName));
            }

            // UpdateDate is stamped on the server in UTC. The old and new names are separate
            // parameters, so a rename and a comment change happen in one statement.
            string qry =
            @"
            UPDATE AddressbookGroups 
            SET
            GroupName=@GroupName,
            GroupComment=@GroupComment,
            UpdateDate=GetUtcDate(),
			DynamicSqlXml=@DynamicSqlXml
            WHERE UserId=@UserId AND GroupName=@TargetGroupName;
            ";

            // A null dynamicSqlXml is coalesced to DBNull.Value, so the column is written as NULL.
            MainSystem.Context.Databases.System.ExecuteNonQuery(qry, CommandType.Text,
                                              new SqlParameter("@UserId", userId),
                                              new SqlParameter("@GroupName", groupName),
                                              new SqlParameter("@GroupComment", groupComment),
                                              new SqlParameter("@TargetGroupName", targetGroupName),
											  new SqlParameter("@DynamicSqlXml", (object)dynamicSqlXml ?? DBNull.Value)
                );
        }
        /// <summary>
        /// Refuses a name the user already has, then inserts a row with only these four columns
        /// set.
        /// </summary>
        public void InsertGroup(int userId, string groupName, string groupComment, string dynamicSqlXml)
        {
            if (IsGroupExist(userId, groupName))
            {
                throw new ApplicationException(string.Format("New groupName '{0}' allready exist.", groupName));
            }

            string qry =
            @"INSERT INTO AddressbookGroups (UserId,GroupName,GroupComment, DynamicSqlXml) VALUES (@UserId,@GroupName,@GroupComment, @DynamicSqlXml)";

            MainSystem.Context.Databases.System.ExecuteNonQuery(qry, CommandType.Text,
                                              new SqlParameter("@UserId", userId),
                                              new SqlParameter("@GroupName", groupName),
                                              new SqlParameter("@GroupComment", groupComment),
											  new SqlParameter("@DynamicSqlXml", (object)dynamicSqlXml ?? DBNull.Value)
                );
        }
        /// <summary>
        /// Bir kullancıya ait bir grubu siler.
        /// </summary>
        public void DeleteGroup(int userId, string groupName)
        {
            // The @@ROWCOUNT test lets cleanup run only when a group row was actually deleted.
            // Cleanup then removes every recipient of this user that has no AddressbookMembers
            // row, not only those who were in the deleted group.
            string qry =
            @"
            DELETE AddressbookGroups 
            WHERE UserId=@UserId AND GroupName=@GroupName;
            -- grup silindikten sonra hiç bi yere üye olmayan kişileride sil.
            IF(@@ROWCOUNT>0)
            BEGIN
                DELETE AddressbookRecipients FROM AddressbookRecipients r
                LEFT Join AddressbookMembers m ON (r.RecipientId=m.RecipientId)
                WHERE r.UserId=@UserId AND m.RecipientId IS NULL ;
            END
            ";

            // A group name that matches nothing deletes nothing and raises no error.
            MainSystem.Context.Databases.System.ExecuteNonQuery(qry, CommandType.Text,
                                              new SqlParameter("@UserId", userId),
                                              new SqlParameter("@GroupName", groupName));


        }

        /// <summary>
        /// Sends two result sets in one batch: the recipient row, then the group names it belongs
        /// to. The second query filters on RecipientId alone; the user check comes from the first
        /// result, which throws when empty.
        /// </summary>
        public Recipient GetRecipient(int userId, int recipientId)
        {
            Recipient rec = null;
            MainSystem.Context.Databases.System.ExecuteReader(@"SELECT * FROM AddressbookRecipients 
				WHERE UserId=@UserId AND RecipientId=@RecipientId;
				SELECT GroupName FROM AddressbookMembers m
				LEFT JOIN AddressbookGroups g ON (m.GroupId=g.GroupId)
				WHERE RecipientId=@RecipientId",
                CommandType.Text, CommandBehavior.Default,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@RecipientId", recipientId) },
                reader =>
                {
                    // A recipient id that belongs to another user finds no row here and is
                    // reported as not found.
                    if (!reader.Read())
                    {
                        throw new ApplicationException(string.Format("User's({0}) recipient '{1}' not found.", userId, recipientId));
                    }
                    rec = getRecipientFromReader(reader);
                    // NextResult moves the reader to the group-name result set.
                    if (reader.NextResult())
                    {
                        while (reader.Read())
                        {
                            // Names are appended onto whatever GroupNames already holds, each
                            // followed by a comma. Example: groups A and B give "A,B,", which the
                            // trim below turns into "A,B". A membership whose group row is missing
                            // adds an empty name.
                            rec.GroupNames += (reader["GroupName"]?.ToString() + ",");
                        }
                        rec.GroupNames = rec.GroupNames.TrimEnd(',');
                    }

                });
            return rec;
        }
        /// <summary>
        /// The WHERE test on g.GroupName drops every row whose joins found no group, so only
        /// members of the named group are returned. An unknown group gives an empty array and no
        /// exception.
        /// </summary>
        public Recipient[] GetRecipients(int userId, string groupName)
        {

            List<Recipient> lst = new List<Recipient>();

            MainSystem.Context.Databases.System.ExecuteReader(@"SELECT r.* FROM AddressbookRecipients r
					LEFT JOIN AddressbookMembers m ON (m.RecipientId=r.RecipientId)
					LEFT JOIN AddressbookGroups g ON (g.GroupId=m.GroupId)
					WHERE r.UserId=@UserId AND g.GroupName=@GroupName",
                CommandType.Text, CommandBehavior.Default,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@GroupName", groupName) },
                reader =>
                {
                    // Each row is mapped with getRecipientFromReader, so the DBNull rules
                    // described there apply here too.
                    while (reader.Read())
                    {
                        Recipient rec = getRecipientFromReader(reader);
                        lst.Add(rec);
                    }
                });

            return lst.ToArray();

        }


        /// <summary>
        /// Requires at least one group name, because the recipient is linked only to the groups
        /// named in GroupNames.
        /// </summary>
        public void InsertRecipient(int userId, Recipient recipient)
        {
            if (string.IsNullOrEmpty(recipient.GroupNames))
            {
                throw new ApplicationException("New recipient haven't got any groups");
            }
            // Empty entries are dropped but names are not trimmed, so " B" only matches a group
            // whose name has the leading space.
            string[] grouplist = recipient.GroupNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<SqlParameter> groupParameters = new List<SqlParameter>();

            // Each group name becomes a parameter, and only the placeholder text is placed into
            // the SQL. Example: "A,,B" gives @Group0 = A and @Group1 = B, and the IN list reads
            // "@Group0,@Group1".
            for (int i = 0; i < grouplist.Length; i++)
            {
                groupParameters.Add(new SqlParameter("@Group" + i, grouplist[i]));
                grouplist[i] = "@Group" + i;
            }

            // After the insert, the batch reads the new id with @@IDENTITY and adds one membership
            // row for each named group that this user owns. Names that match no group are skipped
            // without error.
            string qry =
            @"
            INSERT INTO AddressbookRecipients
            (       
                       [UserId],
                       [Name],
                       [Surname],
                       [Company],
                       [GsmNumber],
                       [GsmNumber2],
                       [GsmNumber3],
                       [Email],
                       [Telephone],
                       [Gender],
                       [BirthDate],
                       [MarriedDate],
                       [Country],
                       [City],
                       [Area],
                       [Address],
                       [Notice],
                       [IsQuick],
                       [IsActive],
                       [Custom1],
                       [Custom2],
                       [Custom3],
                       [Custom4],
                       [Custom5],
                       [Custom6],
                       [Custom7],
                       [Custom8],
                       [Custom9],
                       [Custom10]
                    
            )
                 VALUES
            (

                       @UserId,
                       @Name, 
                       @Surname,
                       @Company,
                       @GsmNumber,
                       @GsmNumber2,
                       @GsmNumber3,
                       @Email,
                       @Telephone,
                       @Gender,
                       @BirthDate,
                       @MarriedDate,
                       @Country,
                       @City,
                       @Area,
                       @Address,
                       @Notice,
                       @IsQuick,
                       @IsActive,
                       @Custom1,
                       @Custom2,
                       @Custom3,
                       @Custom4,
                       @Custom5,
                       @Custom6,
                       @Custom7,
                       @Custom8,
                       @Custom9,
                       @Custom10
            );
            -- ********************************************            
            DECLARE @RecipientId INT;
            SELECT @RecipientId=CAST(@@IDENTITY AS INT);
            INSERT INTO AddressbookMembers (GroupId, RecipientId) SELECT GroupId, @RecipientId FROM AddressbookGroups WHERE UserId=@UserId AND GroupName IN ({0});
            ";
            // The query passes through string.Format, so a literal brace added to its text must be
            // doubled. A DateTime.MinValue date is sent as SQL NULL. Any other date is converted
            // to SqlDateTime, which throws for values outside that type's range. The group
            // parameters are appended after the fixed ones.
            MainSystem.Context.Databases.System.ExecuteNonQuery(
                string.Format(qry, string.Join(",", grouplist)),
                CommandType.Text,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@Name", recipient.Name),
                new SqlParameter("@Surname", recipient.Surname),
                new SqlParameter("@Company", recipient.Company),
                new SqlParameter("@GsmNumber", recipient.GsmNumber),
                new SqlParameter("@GsmNumber2", recipient.GsmNumber2),
                new SqlParameter("@GsmNumber3", recipient.GsmNumber3),
                new SqlParameter("@Email", recipient.Email),
                new SqlParameter("@Telephone", recipient.Telephone),
                new SqlParameter("@Gender", (int)recipient.Gender),
                new SqlParameter("@BirthDate", recipient.BirthDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)recipient.BirthDate),
                new SqlParameter("@MarriedDate", recipient.MarriedDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)recipient.MarriedDate),
                new SqlParameter("@Country", recipient.Country),
                new SqlParameter("@City", recipient.City),
                new SqlParameter("@Area", recipient.Area),
                new SqlParameter("@Address", recipient.Address),
                new SqlParameter("@Notice", recipient.Notice),
                new SqlParameter("@IsQuick", recipient.IsQuick),
                new SqlParameter("@IsActive", recipient.IsActive),
                new SqlParameter("@Custom1", recipient.Custom1),
                new SqlParameter("@Custom2", recipient.Custom2),
                new SqlParameter("@Custom3", recipient.Custom3),
                new SqlParameter("@Custom4", recipient.Custom4),
                new SqlParameter("@Custom5", recipient.Custom5),
                new SqlParameter("@Custom6", recipient.Custom6),
                new SqlParameter("@Custom7", recipient.Custom7),
                new SqlParameter("@Custom8", recipient.Custom8),
                new SqlParameter("@Custom9", recipient.Custom9),
                new SqlParameter("@Custom10", recipient.Custom10)
                }.Concat(groupParameters).ToArray()
                );
        }
        /// <summary>
        /// Same group-name rules as InsertRecipient. The recipient is found by RecipientId together
        /// with userId, so a recipient of another user is left untouched.
        /// </summary>
        public void UpdateRecipient(int userId, Recipient recipient)
        {
            if (string.IsNullOrEmpty(recipient.GroupNames))
            {
                throw new ApplicationException("Recipient haven't got any groups");
            }

            // Same split and placeholder scheme as InsertRecipient, and it shares that method's
            // example.
            string[] grouplist = recipient.GroupNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<SqlParameter> groupParameters = new List<SqlParameter>();

            for (int i = 0; i < grouplist.Length; i++)
            {
                groupParameters.Add(new SqlParameter("@Group" + i, grouplist[i]));
                grouplist[i] = "@Group" + i;
            }


            // Memberships are replaced rather than merged: all old rows for the recipient are
            // deleted and the named groups are inserted again. If no name matches a group, the
            // recipient ends up with no membership, and this method does not delete them.
            string qry =
            @"
            UPDATE AddressbookRecipients SET
                [Name] =        @Name,
                [Surname] =     @Surname,
                [Company] =     @Company,
                [GsmNumber] =   @GsmNumber, 
                [GsmNumber2] =  @GsmNumber2,
                [GsmNumber3] =  @GsmNumber3,
                [Email] =       @Email,
                [Telephone]=    @Telephone,
                [Gender] =      @Gender, 
                [BirthDate] =   @BirthDate,
                [MarriedDate] = @MarriedDate,
                [Country] =     @Country,
                [City] =        @City,
                [Area] =        @Area,
                [Address] =     @Address,
                [Notice] =      @Notice,                    
                [UpdateDate] =  GetUtcDate(),
                [IsQuick]=      @IsQuick,
                [IsActive] =    @IsActive,
                [Custom1]=      @Custom1,
                [Custom2]=      @Custom2,
                [Custom3]=      @Custom3,
                [Custom4]=      @Custom4,
                [Custom5]=      @Custom5,
                [Custom6]=      @Custom6,
                [Custom7]=      @Custom7,
                [Custom8]=      @Custom8,
                [Custom9]=      @Custom9,
                [Custom10]=     @Custom10
            WHERE UserId=@UserId AND RecipientId=@RecipientId;
            -- kullanıcı nın böyle bir reci varsa ve update oldu ise.
            IF(@@ROWCOUNT>0)
            BEGIN
                -- eski abonelikleri kaldıralım.
                DELETE FROM AddressbookMembers WHERE RecipientId=@RecipientId;
                -- yenilerini yazalıım.
                INSERT INTO AddressbookMembers (GroupId,RecipientId)
                SELECT GroupId,@RecipientId FROM AddressbookGroups
                WHERE UserId=@UserId AND GroupName in ({0});
            END    
            ";

            // Parameters bind by name, so their order here does not have to follow the SQL text.
            MainSystem.Context.Databases.System.ExecuteNonQuery(
                string.Format(qry, string.Join(",", grouplist)),
                 CommandType.Text,
                 new SqlParameter[] {
                 new SqlParameter("@Name", recipient.Name),
                 new SqlParameter("@Surname", recipient.Surname),
                 new SqlParameter("@Company", recipient.Company),
                 new SqlParameter("@GsmNumber", recipient.GsmNumber),
                 new SqlParameter("@GsmNumber2", recipient.GsmNumber2),
                 new SqlParameter("@GsmNumber3", recipient.GsmNumber3),
                 new SqlParameter("@Email", recipient.Email),
                 new SqlParameter("@Telephone", recipient.Telephone),
                 new SqlParameter("@Gender", (int)recipient.Gender),
                 new SqlParameter("@BirthDate", recipient.BirthDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)recipient.BirthDate),
                 new SqlParameter("@MarriedDate", recipient.MarriedDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)recipient.MarriedDate),
                 new SqlParameter("@Country", recipient.Country),
                 new SqlParameter("@City", recipient.City),
                 new SqlParameter("@Area", recipient.Area),
                 new SqlParameter("@Address", recipient.Address),
                 new SqlParameter("@Notice", recipient.Notice),
                 new SqlParameter("@IsActive", recipient.IsActive),
                 new SqlParameter("@IsQuick", recipient.IsQuick),
                 new SqlParameter("@Custom1", recipient.Custom1),
                 new SqlParameter("@Custom2", recipient.Custom2),
                 new SqlParameter("@Custom3", recipient.Custom3),
                 new SqlParameter("@Custom4", recipient.Custom4),
                 new SqlParameter("@Custom5", recipient.Custom5),
                 new SqlParameter("@Custom6", recipient.Custom6),
                 new SqlParameter("@Custom7", recipient.Custom7),
                 new SqlParameter("@Custom8", recipient.Custom8),
                 new SqlParameter("@Custom9", recipient.Custom9),
                 new SqlParameter("@Custom10", recipient.Custom10),
                 new SqlParameter("@UserId", userId),
                 new SqlParameter("@RecipientId", recipient.RecipientId)
                 }.Concat(groupParameters).ToArray()

                );

        }
        /// <summary>
        /// An empty group name makes the shared query remove the recipient from every group.
        /// </summary>
        public void DeleteRecipient(int userId, int recipientId)
        {
            DeleteRecipient(userId, string.Empty, recipientId);
        }
        public void DeleteRecipient(int userId, string groupName, int recipientId)
        {
            string qry =
            @"
            DELETE AddressbookMembers FROM AddressbookMembers m
            LEFT JOIN AddressbookGroups g ON (m.GroupId=g.GroupId)
            WHERE UserId=@UserId
            AND GroupName=
            CASE @GroupName
                WHEN '' THEN GroupName
                ELSE @GroupName
            END 
            AND RecipientId=@RecipientId;
            -- grupsuz alıcı kalmasıın.
            IF(@@ROWCOUNT>0)
            BEGIN
                DELETE AddressbookRecipients FROM AddressbookRecipients r
                LEFT JOIN AddressbookMembers m ON (r.RecipientId=m.RecipientId)
                WHERE r.UserId=@UserId AND m.RecipientId IS NULL
            END
            ";
            // Once memberships are removed, the orphan cleanup deletes the recipient only if it
            // has no group left. It also deletes any other of this user's recipients that have no
            // group.
            MainSystem.Context.Databases.System.ExecuteNonQuery(
                qry, CommandType.Text,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@RecipientId", recipientId),
                new SqlParameter("@GroupName", groupName)

                );

        }
        /// <summary>
        /// Strips spaces from the input and from all three stored GSM columns before comparing.
        /// Example: "0555 123 45 67" matches a stored "05551234567". Other separators such as
        /// dashes are not removed. Only active recipients count, and TOP(1) without ORDER BY
        /// returns one of the matches if there are several. recId is -1 when nothing matches.
        /// </summary>
        public bool IsGsmNumberExist(int userId, string gsmNumber, out int recId)
        {
            object obj = MainSystem.Context.Databases.System.ExecuteScalar(@"
				SELECT TOP(1) RecipientId FROM AddressbookRecipients
				WHERE UserId=@UserId
					AND IsActive=1
					AND (
						REPLACE(GsmNumber, ' ', '')=@GsmNumber OR
						REPLACE(GsmNumber2, ' ', '')=@GsmNumber OR
						REPLACE(GsmNumber3, ' ', '')=@GsmNumber
					)
			", CommandType.Text,
             new SqlParameter("@UserId", userId),
             new SqlParameter("@GsmNumber", gsmNumber.Replace(" ", ""))
             );

            if (obj == null)
            {
                recId = -1;
                return false;
            }
            else
            {
                recId = (int)obj;
                return true;
            }


        }
        /// <summary>
        /// Returns one comma-joined string. Group names from GetGroups come first, each wrapped in
        /// brackets. Then comes one "name" &lt;address&gt; item for each GSM number and each email
        /// of a quick, active recipient.
        /// </summary>
        public string GetQuickListItems(int userId)
        {
            List<string> items = new List<string>();
            //gruplar
            foreach (string grp in GetGroups(userId).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                items.Add(string.Format("[{0}]", grp));
            }

            // The display name is Name plus space plus SurName when either is set, else Company,
            // else "...". UNION also removes duplicate name and address pairs. Example: a
            // recipient with GSM 5551234 and email x@y gives two items with the same name.
            string qry =
                @"
                SELECT
                    CASE
	                    WHEN ([Name]<>'' OR SurName<>'') THEN [Name]+' '+SurName
	                    WHEN (Company<>'') THEN Company
	                    ELSE '...'
                    END
	                    as Name,
                    GsmNumber as Address
                FROM
                AddressbookRecipients
                WHERE UserId=@UserId AND
                IsQuick=1 AND IsActive=1 AND GsmNumber<>''
                UNION
                SELECT
                    CASE
	                    WHEN ([Name]<>'' OR SurName<>'') THEN [Name]+' '+SurName
	                    WHEN (Company<>'') THEN Company
	                    ELSE '...'
                    END
	                    as Name,	
	                Email as Address
                FROM
                AddressbookRecipients
                WHERE UserId=@UserId AND
                IsQuick=1 AND IsActive=1 AND Email<>''
            ";
            MainSystem.Context.Databases.System.ExecuteReader(qry,CommandType.Text,CommandBehavior.Default,
                new SqlParameter[] { new SqlParameter("@UserId", userId) }, reader => 
                {
                    while (reader.Read())
                    {
                        // The column names are lower-case here. SqlDataReader's indexer falls back
                        // to a case-insensitive lookup, so they still resolve to Name and Address.
                        items.Add(string.Format("\"{0}\" <{1}>", reader["name"], reader["address"]));
                    }
                });
            
            return string.Join(",", items.ToArray());

        }
        /// <summary>
        /// Exports every AddressList of the user, with its rows from AddressListRecipient, as one
        /// CSV per list. The zip file is created before the query runs, and the CSVs are zipped
        /// inside the reader callback after the last row.
        /// </summary>
        public byte[] GetAddressBookZip(int userId, string zipFolder, int zipLevel)
        {
            string qry =
                @"
            SELECT r.ListName,m.* FROM AddressList r with(nolock)
            LEFT outer JOIN AddressListRecipient m with(nolock) ON r.ListId=m.ListId
            WHERE r.UserId=@UserId;
            ";


            // Gives each user a separate folder under the temp path, and all of it is deleted
            // after the zip has been read back.
            string tmp_folder = Path.Combine(MainSystem.Context.Paths.Tmp, string.Format("~addressbook.zip/{0}", userId));
            if (!Directory.Exists(tmp_folder))
            {
                Directory.CreateDirectory(tmp_folder);
            }
            FileStream fs = File.Create(Path.Combine(tmp_folder, "data.zip"));
            ZipOutputStream zipStream = null;

            MainSystem.Context.Databases.System.ExecuteReader(qry, CommandType.Text, CommandBehavior.Default,
                new SqlParameter[] { new SqlParameter("@UserId", userId) },
                reader =>
                {
                    try
                    {

                        while (reader.Read())
                        {
                            // Lists whose names differ only in characters other than ASCII letters
                            // and digits share one file. Example: "Sales-2" and "Sales 2" both
                            // write to Sales2.csv, and the header is written only once.
                            string tabname = Regex.Replace((string)reader["ListName"], "[^0-9a-zA-Z]+", "");
                            string filename = Path.Combine(tmp_folder, string.Format("{0}.csv", tabname));

                            string line = string.Empty;
                            // The header is written only when the file does not exist yet, so each
                            // file starts with one header line.
                            if (!File.Exists(filename))
                            {
                                // The loop starts at 1 to leave out column 0, ListName, which only
                                // picks the file name.
                                for (int i = 1; i < reader.FieldCount; i++)
                                {
                                    line += "\"" + reader.GetName(i) + "\";";
                                }
                                line = line.TrimEnd(';') + "\r\n";
                                // Encoding.Unicode writes UTF-16 with a byte-order mark. Later
                                // appends go to a non-empty file and add no second mark.
                                File.WriteAllText(filename, line, Encoding.Unicode);
                            }


                            line = string.Empty;

                            for (int i = 1; i < reader.FieldCount; i++)
                            {
                                // Every value is quoted, inner quotes are doubled and fields are
                                // split by semicolons. Example: a"b is written as "a""b". A list
                                // with no recipients still gets one line of empty fields, because
                                // DBNull.ToString() returns "".
                                line += "\"" + reader[i].ToString().Replace("\"", "\"\"") + "\";";
                            }
                            line = line.TrimEnd(';') + "\r\n";
                            File.AppendAllText(filename, line, Encoding.Unicode);
                        }

                        // The zip sits in the same folder, but the *.csv filter keeps data.zip out
                        // of its own entries.
                        zipStream = new ZipOutputStream(fs);
                        zipStream.SetLevel(zipLevel);
                        foreach (var file in Directory.GetFiles(tmp_folder, "*.csv"))
                        {
                            // zipFolder becomes the folder part of each entry name inside the
                            // archive.
                            ZipEntry entry = new ZipEntry(zipFolder + "/" + Path.GetFileName(file));
                            zipStream.PutNextEntry(entry);
                            byte[] buffer = File.ReadAllBytes(file);
                            zipStream.Write(buffer, 0, buffer.Length);
                        }
                        zipStream.Finish();
                        zipStream.Close();
                        fs.Close();
                    }
                    catch
                    {
                        // Both streams are closed before the exception is rethrown, so the file
                        // handle is released.
                        if (zipStream != null)
                            zipStream.Close();
                        if (fs != null)
                            fs.Close();
                        throw;
                    }
                });

            //zip dosayasını oku.
            var r = File.ReadAllBytes(fs.Name);
            // Deletes the CSVs and data.zip only after their bytes are in memory, and the
            // recursive flag removes files too.
            Directory.Delete(tmp_folder, true);
            return r;
        }

        /// <summary>
        /// Replaces each character the platform forbids in file names with '_', then removes
        /// spaces. Example: "a/b c" becomes "a_bc".
        /// </summary>
        private string RemoveInvalidFileNameChars(string filename)
        {
            foreach (char ch in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(ch, '_');
            }
            filename = filename.Replace(" ", "");
            return filename;
        }

        /// <summary>
        /// Takes the ids as a text fragment shaped like "r.ListId in(1,2,3)" and runs GetAdressList
        /// on the AddressBook database once per id. Rows from all lists are written to CSVs first,
        /// and the zip is built once after the loop.
        /// </summary>
        public byte[] GetAddressBookZip(int userId, string zipFolder, int zipLevel, string ListsId)
        {

            // Removing the wrapper text and the closing parenthesis turns "r.ListId in(1,2,3)"
            // into "1,2,3". A plain "1,2,3" also passes through unchanged.
            ListsId = ListsId.Replace("r.ListId in(", "");
            ListsId = ListsId.Replace(")", "");

            // Empty entries are not removed, so an input of "" still runs the procedure once with
            // an empty id.
            string[] ListList = ListsId.Split(new char[] { ',' });

            string tmp_folder = Path.Combine(MainSystem.Context.Paths.Tmp, string.Format("~addressbook.zip/{0}", userId));
            if (!Directory.Exists(tmp_folder))
            {
                Directory.CreateDirectory(tmp_folder);
            }
            FileStream fs = File.Create(Path.Combine(tmp_folder, "data.zip"));
            ZipOutputStream zipStream = null;


            foreach (var item in ListList)
            {
                // Each id is sent as a string parameter, and the database converts it to the
                // procedure's parameter type.
                string qry = "EXEC [dbo].[GetAdressList] @UserId, @ListId";
                MainSystem.Context.Databases.AddressBook.ExecuteReader(qry, System.Data.CommandType.Text, CommandBehavior.Default
                , new System.Data.SqlClient.SqlParameter[] {
                  new System.Data.SqlClient.SqlParameter("@UserId", userId),
                  new System.Data.SqlClient.SqlParameter("@ListId", item) }
                , reader =>
                {
                    try
                    {
                        while (reader.Read())
                        {
                            // Removes '.', ':' and ',' and then applies
                            // RemoveInvalidFileNameChars. Example: "List: A.1" becomes "ListA1".
                            // As in the other export, lists whose names clean to the same text
                            // share one file.
                            string tabname = RemoveInvalidFileNameChars(reader["ListName"].ToString().Replace(".", "").Replace(":", "").Replace(",", ""));
                            string filename = Path.Combine(tmp_folder, string.Format("{0}.csv", tabname));

                            string line = string.Empty;
                            if (!File.Exists(filename))
                            {
                                for (int i = 1; i < reader.FieldCount; i++)
                                {
                                    line += "\"" + reader.GetName(i) + "\";";
                                }
                                line = line.TrimEnd(';') + "\r\n";
                                // This export writes UTF-8, while the other overload writes
                                // UTF-16.
                                File.WriteAllText(filename, line, Encoding.UTF8);
                            }


                            line = string.Empty;
                            for (int i = 1; i < reader.FieldCount; i++)
                            {
                                line += "\"" + reader[i].ToString().Replace("\"", "\"\"") + "\";";
                            }
                            line = line.TrimEnd(';') + "\r\n";
                            File.AppendAllText(filename, line, Encoding.UTF8);
                        }
                    }
                    catch
                    {
                        // The catch only rethrows, so errors from reading or writing files reach
                        // the caller unchanged.
                        throw;
                    }

                }
                    );
            }


            // Same zip step as the other overload, run once here after every list has been
            // written.
            try
            {
                zipStream = new ZipOutputStream(fs);
                zipStream.SetLevel(zipLevel);
                foreach (var file in Directory.GetFiles(tmp_folder, "*.csv"))
                {
                    ZipEntry entry = new ZipEntry(zipFolder + "/" + Path.GetFileName(file));
                    zipStream.PutNextEntry(entry);
                    byte[] buffer = File.ReadAllBytes(file);
                    zipStream.Write(buffer, 0, buffer.Length);
                }
                zipStream.Finish();
                zipStream.Close();
                fs.Close();
            }
            catch
            {
                if (zipStream != null)
                    zipStream.Close();
                if (fs != null)
                    fs.Close();
                throw;
            }

            //zip dosayasını oku.
            var r = File.ReadAllBytes(fs.Name);
            // The whole per-user folder is removed after the zip bytes are read, as in the other
            // overload.
            Directory.Delete(tmp_folder, true);
            return r;
        }




    }
}
