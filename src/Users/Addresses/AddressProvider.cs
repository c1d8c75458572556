/*
 * Reads and writes user addresses in the system database's Address table, where a row is keyed by
 * user id and address type. SaveAddress calls IsExist and then runs either an UPDATE or an INSERT,
 * and both take their values from getParameters. GetAddress reads one row and, when none is found,
 * returns a blank Address from CreateAddress. All SQL goes through
 * MainSystem.Context.Databases.System with named parameters. saveAddressHistory writes an Address
 * as an XML file under the user's home path and logs its failures instead of throwing them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

using SMSCenter.Utils;
using SMSCenter.SystemClasses.Exceptions;
using SMSCenter.SystemClasses.Services;

using SMSCenter.Users;
using SMSCenter.Users.Credits;
using SMSCenter.Users.Addresses.Countrys;

namespace SMSCenter.Users.Addresses
{
	public class AddressProvider : ServiceBase
	{
		/// <summary>
		/// Created once in the constructor and exposed read-only through Countrys.
		/// </summary>
		CountryProvider countrys;

		public AddressProvider()
		{
			this.countrys = new CountryProvider();
		}

		public CountryProvider Countrys
		{
			get { return countrys; }
		}

		public Address CreateAddress()
		{
			// The parameterless form gives user id 0 and the Invoice type; the caller sets the
			// real owner before saving.
			return CreateAddress(0, AddressType.Invoice);
		}

		public Address CreateAddress(int userId, AddressType AddressType)
		{
			Address address = new Address();
			address.UserId = userId;
			address.AddressType = AddressType;
			return address;
		}

		/// <summary>
		/// The existence check and the write are separate database calls: a row for the same user
		/// and type is updated in place, otherwise a new one is inserted, so each user has at most
		/// one row per type through this path.
		/// </summary>
		public void SaveAddress(Address address)
		{
			if (IsExist(address.UserId, address.AddressType))
			{
				updateAddress(address);
			}
			else
			{
				insertAddress(address);
			}
		}

		public bool IsExist(int userId, AddressType addressType)
		{
			string sql = @"SELECT UserId FROM Address WHERE UserId=@UserId AND AddressType=@AddressType";

			object result = MainSystem.Context.Databases.System.ExecuteScalar(sql, CommandType.Text,
				new SqlParameter("@UserId", userId),
				new SqlParameter("@AddressType", addressType)
				);

			// A non-null scalar means a matching row was found; the UserId value itself is not
			// used.
			return (result != null);
		}

		public Address GetAddress(int userId, AddressType addressType)
		{
			Address address = null;

			string sql = "SELECT * FROM Address WHERE UserId=@UserId AND AddressType=@AddressType";

			MainSystem.Context.Databases.System.ExecuteReader(sql, CommandType.Text, CommandBehavior.Default,
				new SqlParameter[]
				{
					new SqlParameter("@UserId", userId),
					new SqlParameter("@AddressType", addressType)
				},
				delegate(SqlDataReader reader)
				{
					// Only the first matching row is read; UserId and AddressType come from the
					// arguments, not from the reader.
					if (reader.Read())
					{
						address = new Address();
						address.UserId = userId;
						address.AddressType = addressType;
						// Each column is cast straight to string.
						address.Telephone = (string)reader["Telephone"];
						address.Fax = (string)reader["Fax"];
						address.Street = (string)reader["Street"];
						address.Area = (string)reader["Area"];
						address.City = (string)reader["City"];
						address.PostCode = (string)reader["PostCode"];
						address.CountryCode = (string)reader["CountryCode"];
						address.TaxOffice = (string)reader["TaxOffice"];
						address.TaxNo = (string)reader["TaxNo"];
					}
				}
			);

			// If no row was read, address is still null and the caller gets a new Address with the
			// requested user and type and empty text fields, so this method does not return null.
			return address ?? CreateAddress(userId, addressType);
		}

		private void insertAddress(Address address)
		{
			string sql = @"
            INSERT INTO [Address]
                       ([UserId]
                       ,[AddressType]
                       ,[Telephone]
                       ,[Fax]
                       ,[Street]
                       ,[Area]
                       ,[City]
                       ,[PostCode]
                       ,[TaxNo]
                       ,[TaxOffice]
                       ,[CountryCode])
                 VALUES
                (
                        @UserId,
                        @AddressType,
                        @Telephone,
                        @Fax,
                        @Street,
                        @Area,
                        @City,
                        @PostCode,
                        @TaxNo,
                        @TaxOffice,
                        @CountryCode
                )
            ";

			// Uses the same parameter set as updateAddress, so all eleven columns are written.
			MainSystem.Context.Databases.System.ExecuteNonQuery(sql, CommandType.Text, getParameters(address));
		}

		private void updateAddress(Address address)
		{
			// The WHERE clause uses the key parameters; the two key columns are not changed.
			string sql = @"
            UPDATE Address
               SET                  
                  Telephone=@Telephone,
                  Fax=@Fax,
                  Street=@Street,
                  Area=@Area,
                  City=@City,
                  PostCode=@PostCode,
                  TaxNo=@TaxNo,
                  TaxOffice=@TaxOffice,
                  CountryCode=@CountryCode
             WHERE UserId=@UserId AND AddressType=@AddressType
            ";

			MainSystem.Context.Databases.System.ExecuteNonQuery(sql, CommandType.Text, getParameters(address));
		}

		/// <summary>
		/// Shared by insert and update so both send the same names and values; AddressType is sent
		/// as its byte value.
		/// </summary>
		private SqlParameter[] getParameters(Address address)
		{
			return new SerializableList<SqlParameter>
			{
				new SqlParameter("@UserId", address.UserId),
				new SqlParameter("@AddressType", (byte)address.AddressType),
				new SqlParameter("@Telephone", address.Telephone),
				new SqlParameter("@Fax", address.Fax),
				new SqlParameter("@Street", address.Street),
				new SqlParameter("@Area", address.Area),
				new SqlParameter("@City", address.City),
				new SqlParameter("@PostCode", address.PostCode),
				new SqlParameter("@TaxNo", address.TaxNo),
				new SqlParameter("@TaxOffice", address.TaxOffice),
				new SqlParameter("@CountryCode", address.CountryCode)
			}.ToArray();
		}

		private void saveAddressHistory(Address address)
		{
			try
			{
				// The name is built from the current UTC date and the address type, inside a
				// history\address folder of the user's home path.
				string fileName = Path.Combine(MainSystem.Context.Paths.GetUserHomePath(address.UserId), string.Format(@"history\address\{0:yyyy}-{0:MM}-{0:dd}-{1}.xml", DateTime.UtcNow, address.AddressType));
				if (!Directory.Exists(Path.GetDirectoryName(fileName)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				}

				// When the name is already taken, the extension is replaced by the counter and
				// .xml is appended, so a taken x.xml becomes x.1.xml; the loop keeps going while
				// the file exists.
				int i = 0;
				while (File.Exists(fileName))
				{
					i++;
					string f = Path.GetFileNameWithoutExtension(fileName);
					fileName = Path.ChangeExtension(fileName, string.Format("{0}", i));
					fileName += ".xml";
				}

				XmlDocument xml = new XmlDocument();
				// The template fixes the element names that the SelectSingleNode calls below look
				// up.
				xml.LoadXml(@"
				<address>
					<UserId/>
					<AddressType/>
					<Telephone/>
					<Fax/>
					<Street/>
					<Area/>
					<City/>
					<PostCode/>
					<TaxNo/>
					<TaxOffice/>
					<CountryCode/>
				</address>
			");

				xml.DocumentElement.SelectSingleNode("UserId").InnerText = address.UserId.ToString();
				xml.DocumentElement.SelectSingleNode("AddressType").InnerText = address.AddressType.ToString();
				xml.DocumentElement.SelectSingleNode("Telephone").InnerText = address.Telephone;
				xml.DocumentElement.SelectSingleNode("Fax").InnerText = address.Fax;
				xml.DocumentElement.SelectSingleNode("Street").InnerText = address.Street;
				xml.DocumentElement.SelectSingleNode("Area").InnerText = address.Area;
				xml.DocumentElement.SelectSingleNode("City").InnerText = address.City;
				xml.DocumentElement.SelectSingleNode("PostCode").InnerText = address.PostCode;
				xml.DocumentElement.SelectSingleNode("TaxNo").InnerText = address.TaxNo;
				xml.DocumentElement.SelectSingleNode("TaxOffice").InnerText = address.TaxOffice;
				xml.DocumentElement.SelectSingleNode("CountryCode").InnerText = address.CountryCode;
				xml.Save(fileName);
			}
			catch (Exception x)
			{
				// Any error, whether from paths, directories or saving, is logged with the user id
				// and not rethrown.
				Log.Fatal(string.Format("EX addressprovider: An error occurred while saving address history. User: '{0}'.", address.UserId), x);
			}
		}

		
	}
}
