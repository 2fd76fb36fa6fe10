/*
 * Imports government certificates into the local certificate registry and reports which
 * certificate types were handled. LoadGovCertIfNeeded fetches two type-keyed sets of certificate
 * bytes from the user object and runs each set through LoadCert with different checks. It then
 * passes the combined list of handled types to DeleteLoadedCert. For each certificate, LoadCert
 * parses it, finds or creates its registry row, fills that row from the parsed fields and saves
 * the table.
 */
using System.Collections.Generic;
using static ZvitData.CertDS;
using ZvitInterface;
using ZvitInterface.Cert;
using ZvitInterface.UniCrypt;
using DMF.Config;

namespace ZvitClientInterface.Client
{
	public static class GovCertLoadHelper
	{
		/// <summary>
		/// Returns the keys that were saved, plus keys skipped by the interop-mode rule. Entries
		/// that fail to parse or fail an enabled check are left out.
		/// </summary>
		public static List<string> LoadCert(Dictionary<string, byte[]> certToLoad, bool checkForExistign, bool checkForDateEnd)
		{
			List<string> ret = new List<string>();

			if (certToLoad.Count == 0)
			{
				return ret;
			}

			// Read once, so every entry is checked against the same moment.
			System.DateTime dt = System.DateTime.Now;

			try
			{
				foreach (var cert in certToLoad)
				{
					string type = cert.Key;
					byte[] data = cert.Value;

					UAExtCertInfo uAExtCertInfo = new UAExtCertInfo();
					if (ZvitInterface.UniCrypt.UniCryptWrapper.UCL_Cert_GetExtStructB(data, ref uAExtCertInfo) == 0)
					{
						int CERTCPKIType = ZvitInterface.UniCrypt.UniCryptWrapper.GetCertACSK(uAExtCertInfo.authorityKeyIdentifier);

						// In this mode only ACSK codes 0 and 9 are stored. Other codes are still
						// added to the result, so LoadGovCertIfNeeded deletes them as well.
						if (Globals.InteropMode == PrgInteropMode.SfsUa && CERTCPKIType != 0 && CERTCPKIType != 9)
						{
							ret.Add(type);
							continue;
						}

						string EDRPOU = uAExtCertInfo.EDRPOU;
						// An empty DRFO falls back to EDRPOU, which also makes the DRFO == EDRPOU
						// test further down true.
						string DRFO = string.IsNullOrEmpty(uAExtCertInfo.DRFO) ? uAExtCertInfo.EDRPOU : uAExtCertInfo.DRFO;

						CERTIFDataTable CertTable = ObjHelper.GetCert.GetCertReestrWithoutCCSwitch(DRFO, EDRPOU);

						// With this check on, the entry goes on only when exactly one registry row
						// matches its codes.
						if (checkForExistign && ((CertTable == null) || CertTable.Count == 0 || CertTable.Count > 1))
						{
							continue;
						}

						// With this check on, an entry whose end date is now or earlier is
						// dropped.
						if (checkForDateEnd && (dt >= (uAExtCertInfo.GetDateEnd)))
						{
							continue;
						}

						if (CertTable == null)
						{
							CertTable = new CERTIFDataTable();
						}

						CERTIFRow currentRow = null;

						// With zero or several matching rows, a new row marked ISGOV is appended.
						// With exactly one row, that row is overwritten in place.
						if (CertTable.Count == 0 || CertTable.Count > 1)
						{
							if (CertTable == null)
							{
								CertTable = new CERTIFDataTable();
							}
							currentRow = CertTable.NewCERTIFRow();
							currentRow.ISGOV = 1;
							CertTable.AddCERTIFRow(currentRow);
						}
						else
						{
							currentRow = CertTable[0];
						}

						currentRow.CERTBLOCK = 0;
						currentRow.SERIAL = uAExtCertInfo.subjectKeyIdentifier;
						// Code 9 certificates that are not old keys reuse the subject key
						// identifier. All others get CertHelper.GetAltSerial.
						currentRow.ALTSERIAL = (UniCryptWrapper.GetCertACSK(uAExtCertInfo.authorityKeyIdentifier) == 9 && UniCryptWrapper.IsOldKep(data) == false) ? uAExtCertInfo.subjectKeyIdentifier : CertHelper.GetAltSerial(data, uAExtCertInfo.subjectKeyIdentifier);

						currentRow.CERTDATA = data;
						currentRow.DTFROM = uAExtCertInfo.GetDateBeg;
						currentRow.DTEND = uAExtCertInfo.GetDateEnd;

						currentRow.DTIMP = System.DateTime.Now.Date;
						currentRow.EDRPOU = uAExtCertInfo.EDRPOU;
						currentRow.DRFO = DRFO;
						currentRow.ISNAME = uAExtCertInfo.Name;
						currentRow.ISSUERNAME = uAExtCertInfo.issuer;
						currentRow.EMAIL = uAExtCertInfo.Email;
						currentRow.CERTTYPE = CERTCPKIType;
						currentRow.SIGNLEVEL = -1;
						currentRow.SN = uAExtCertInfo.serialNumber;
						if ((uAExtCertInfo.KeyUsage & ZvitInterface.UniCrypt.KeyUsage.EncKeyUsage) != 0)
						{
							currentRow.FORCRYPT = 1;
						}
						else
						{
							currentRow.FORCRYPT = 0;
						}

						if ((uAExtCertInfo.KeyUsage & ZvitInterface.UniCrypt.KeyUsage.SignKeyUsage) != 0)
						{
							currentRow.FORSIGN = 1;
						}
						else
						{
							currentRow.FORSIGN = 0;
						}

						// Kept only when it is 1 to 4 characters long. A five-character unit name,
						// for example, is stored as empty.
						currentRow.DEPT = string.IsNullOrEmpty(uAExtCertInfo.OrganizationalUnitName) || uAExtCertInfo.OrganizationalUnitName.Length > 4 ? string.Empty : uAExtCertInfo.OrganizationalUnitName;

						// Code 0 takes the level from the certificate. Other codes get Sign only
						// when DRFO equals EDRPOU, and -1 otherwise.
						if (CERTCPKIType == 0)
						{
							currentRow.SIGNLEVEL = uAExtCertInfo.Type;
						}
						else
						{
							// Якщо паспорт ключа увападає з ЕДРПОУ у сертифікаті? то це публічний сертифікат ВО органу доходів і зборів, інакше собливо нічого
							if (DRFO == uAExtCertInfo.EDRPOU)
							{
								currentRow.SIGNLEVEL = ZvitInterface.UniCrypt.KeyType.Sign;
							}
							else
							{
								currentRow.SIGNLEVEL = -1;
							}
						}

						ObjHelper.GetCert.SaveCertReestr(CertTable);
						ret.Add(type);

					}
				}
			}
			catch
			{ }
			// Any exception ends the loop, so the list holds only the types handled before it.
			return ret;
		}

		public static void LoadGovCertIfNeeded()
		{
			ZvitInterface.IUser User = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUser)) as ZvitInterface.IUser;

			Dictionary<string, byte[]> certToLoad = User.GetGovCertToLoad(false);
			Dictionary<string, byte[]> certToUpdate = User.GetGovCertToLoad(true);

			// The first set must match one existing row and still be unexpired. The second set is
			// written without either check.
			List<string> loadedTypes = LoadCert(certToLoad, true, true);
			loadedTypes.AddRange(LoadCert(certToUpdate, false, false));

			User.DeleteLoadedCert(loadedTypes);
		}
	}
}
