/*
 * Keeps the app's local SQLite store on one connection: cached lookup lists, the vendor's profile
 * with its permission and menu flags, saved contacts, notifications and agenda items. The
 * connection comes from the platform ISQLite implementation through the Xamarin.Forms
 * DependencyService. Each entity type has its own region, usually holding a count, a single
 * insert, a bulk insert and a read of every row into a list, with lookups, deletes or raw
 * truncates for some. Most methods run inside a lock on one static object, so callers on different
 * threads take turns on the connection. The constructor has to run first, because it opens the
 * connection and creates the tables. CreateAllTables and DropAllTables rebuild or remove tables
 * later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;

namespace CyroTix
{
    public class LocalDatabase
    {
        /// <summary>
        /// Assigned only in the constructor; every query and write in the class goes through this
        /// one connection.
        /// </summary>
        SQLiteConnection _connection;
        /// <summary>
        /// Static, so the lock is shared by every LocalDatabase instance in the process rather than
        /// held per object. C# locks are re-entrant on the owning thread, so a locked method here
        /// can call another locked method, as DeleteAndAddContact and AddVendorCache do, without
        /// deadlocking.
        /// </summary>
        static object locker = new object ();

        /// <summary>
        /// Opens the connection and then makes sure the 21 tables listed below exist. sqlite-net's
        /// CreateTable only creates a table that is missing (and adds missing columns), so rows
        /// already cached survive each new construction.
        /// </summary>
        public LocalDatabase ()
        {
            lock (locker) {
                // The call is made inside the lock, so two instances built at the same time do not
                // run their table setup interleaved.
                this._connection = DependencyService.Get<ISQLite>().GetConnection();

                _connection.CreateTable<SavedNotification>();
                _connection.CreateTable<VendorCache>();
                _connection.CreateTable<PaisCache>();
                _connection.CreateTable<DistritoCache>();
                _connection.CreateTable<FreguesiaCache>();
                _connection.CreateTable<ConcelhoCache>();
                _connection.CreateTable<ImovelTiposCache>();
                _connection.CreateTable<ImovelTipologiasCache>();
                _connection.CreateTable<AccaoCache>();
                _connection.CreateTable<ClienteEstadoCache>();
                _connection.CreateTable<EstadoCache>();
                _connection.CreateTable<EmpCache>();
                _connection.CreateTable<NegocioCache>();
                _connection.CreateTable<ObjectivoCache>();
                _connection.CreateTable<VersionCache>();
                _connection.CreateTable<DivisaoCache>();
                _connection.CreateTable<AngariadorCache>();
                _connection.CreateTable<OrigemCache>();
                _connection.CreateTable<InteresseCache>();
                _connection.CreateTable<EmpresaCache>();
                _connection.CreateTable<LanguageCache>();
            }
        }

        /// <summary>
        /// Creates the same 21 tables as the constructor. It is meant for use after DropAllTables:
        /// tables that are already present are left as they are, and the recreated ones start
        /// empty.
        /// </summary>
        public void CreateAllTables(){
            lock (locker) {
                _connection.CreateTable<SavedNotification>();
                _connection.CreateTable<VendorCache>();
                _connection.CreateTable<PaisCache>();
                _connection.CreateTable<DistritoCache>();
                _connection.CreateTable<FreguesiaCache>();
                _connection.CreateTable<ConcelhoCache>();
                _connection.CreateTable<ImovelTiposCache>();
                _connection.CreateTable<ImovelTipologiasCache>();
                _connection.CreateTable<AccaoCache>();
                _connection.CreateTable<ClienteEstadoCache>();
                _connection.CreateTable<EstadoCache>();
                _connection.CreateTable<EmpCache>();
                _connection.CreateTable<NegocioCache>();
                _connection.CreateTable<ObjectivoCache>();
                _connection.CreateTable<VersionCache>();
                _connection.CreateTable<DivisaoCache>();
                _connection.CreateTable<AngariadorCache>();
                _connection.CreateTable<OrigemCache>();
                _connection.CreateTable<InteresseCache>();
                _connection.CreateTable<EmpresaCache>();
                _connection.CreateTable<LanguageCache>();
            }
        }

        /// <summary>
        /// Drops eighteen tables, schema and rows together. A later query against a dropped type
        /// fails with "no such table" until CreateAllTables or a new LocalDatabase recreates it.
        /// </summary>
        public void DropAllTables()
        {
            lock (locker)
            {
                _connection.DropTable<SavedNotification>();
                _connection.DropTable<VendorCache>();
                _connection.DropTable<PaisCache>();
                _connection.DropTable<DistritoCache>();
                _connection.DropTable<FreguesiaCache>();
                _connection.DropTable<ConcelhoCache>();
                _connection.DropTable<ImovelTiposCache>();
                _connection.DropTable<ImovelTipologiasCache>();
                _connection.DropTable<AccaoCache>();
                _connection.DropTable<ClienteEstadoCache>();
                _connection.DropTable<EstadoCache>();
                _connection.DropTable<EmpCache>();
                _connection.DropTable<NegocioCache>();
                _connection.DropTable<ObjectivoCache>();
                _connection.DropTable<VersionCache>();
                _connection.DropTable<AngariadorCache>();
                _connection.DropTable<OrigemCache>();
                _connection.DropTable<InteresseCache>();
            }
        }

        #region Language

        /// <summary>
        /// sqlite-net turns Count() on a table query into a SQL COUNT, so no rows are loaded to get
        /// the number.
        /// </summary>
        public int CountLanguage()
        {
            lock (locker)
            {
                return _connection.Table<LanguageCache>().Count();
            }
        }

        /// <summary>
        /// A plain insert. Nothing stops several language rows from piling up, and GetLanguage
        /// reads only the last one enumerated.
        /// </summary>
        public void AddLanguage(LanguageCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// ToList runs the query and copies the rows while the lock is still held. Returning the
        /// lazy query would let enumeration reach the connection later, outside the lock.
        /// </summary>
        public IEnumerable<LanguageCache> GetLanguages()
        {
            lock (locker)
            {
                return (from t in _connection.Table<LanguageCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Counts first because Enumerable.Last throws InvalidOperationException on an empty
        /// sequence; this method returns null instead. With rows present, Last walks the whole
        /// table and keeps the final row. No ORDER BY is applied, so "final" means SQLite's scan
        /// order. Both queries sit under one lock, so no locked writer can empty the table between
        /// the check and the read.
        /// </summary>
        public LanguageCache GetLanguage()
        {
            lock (locker)
            {
                if (_connection.Table<LanguageCache>().Count() > 0)
                {
                    return this._connection.Table<LanguageCache>().Last();
                }
                else
                {
                    return null;
                }

            }
        }

        #endregion Language


        #region Empresa

        public int CountEmpresa()
        {
            lock (locker)
            {
                return _connection.Table<EmpresaCache>().Count();
            }
        }

        /// <summary>
        /// A plain insert alongside any rows already there; GetEmpresa returns only one of them.
        /// </summary>
        public void AddEmpresa(EmpresaCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        public IEnumerable<EmpresaCache> GetEmpresas()
        {
            lock (locker)
            {
                return (from t in _connection.Table<EmpresaCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Same empty-check-then-Last pattern as GetLanguage: an empty table gives null rather than
        /// an exception.
        /// </summary>
        public EmpresaCache GetEmpresa()
        {
            lock (locker)
            {
                if (_connection.Table<EmpresaCache>().Count() > 0)
                {
                    return this._connection.Table<EmpresaCache>().Last();
                }
                else
                {
                    return null;
                }

            }
        }

        #endregion Empresa

        #region Filtered Contacts

        public int CountFilteredContacts()
        {
            lock (locker)
            {
                return _connection.Table<FilteredContact>().Count();
            }
        }

        /// <summary>
        /// A plain insert; nothing here checks for an existing row with the same IdContact.
        /// </summary>
        public void AddFilteredContact(FilteredContact f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        public IEnumerable<FilteredContact> GetFilteredContacts()
        {
            lock (locker)
            {
                return (from t in _connection.Table<FilteredContact>() select t).ToList();
            }
        }

        /// <summary>
        /// Matches on IdContact and returns null when no row has that value. If several rows share
        /// it, the first one the query returns wins.
        /// </summary>
        public FilteredContact GetFilteredContact(int id)
        { 
            lock (locker)
            {
                return _connection.Table<FilteredContact>().FirstOrDefault(t => t.IdContact == id);
            }
        }

        /// <summary>
        /// Delete&lt;T&gt;(id) removes the row whose primary key equals id, as the FilteredContact
        /// mapping defines it. That is not necessarily the IdContact column that GetFilteredContact
        /// matches. A key with no row deletes nothing.
        /// </summary>
        public void DeleteFilteredContact(int id)
        {
                _connection.Delete<FilteredContact>(id);
        }

        /// <summary>
        /// Empties the table but keeps its schema, unlike DropAllTables.
        /// </summary>
        public void DeleteAllFilteredContacts()
        {
            lock (locker)
            {
                _connection.DeleteAll<FilteredContact>();
            }
        }

        /// <summary>
        /// Raw SQL with the same result as DeleteAllFilteredContacts. The table name is a literal,
        /// so it must match the name the mapping gives the table; renaming the class does not
        /// update it.
        /// </summary>
        public void TruncateTableFilteredContact()
        {
            lock (locker)
            {
                _connection.Execute("DELETE FROM FilteredContact");
            }
        }


        #endregion Filtered Contacts

        #region Saved Contacts

        public int CountSavedContacts()
        {
            lock (locker)
            {
                return _connection.Table<SavedContact>().Count();
            }
        }

        /// <summary>
        /// Inserts without any duplicate check; DeleteAndAddContact is the path that checks for
        /// duplicates and caps the table size.
        /// </summary>
        public void AddSavedContact(SavedContact ec)
        {
            lock (locker)
            {
                _connection.Insert(ec);
            }
        }

        public IEnumerable<SavedContact> GetSavedContacts()
        {
            lock (locker)
            {
                return (from t in _connection.Table<SavedContact>() select t).ToList();
            }
        }

        /// <summary>
        /// Looks up by IdContact, not by the primary key that DeleteSavedContact uses, and returns
        /// null when nothing matches.
        /// </summary>
        public SavedContact GetSavedContact(int id)
        {
            lock (locker)
            {
                return _connection.Table<SavedContact>().FirstOrDefault(t => t.IdContact == id);
            }
        }

        /// <summary>
        /// Deletes by primary key; if no row has that key, the table is left unchanged.
        /// </summary>
        public void DeleteSavedContact(int id)
        {
            _connection.Delete<SavedContact>(id);
        }

        public void DeleteAllSavedContacts()
        {
            lock (locker)
            {
                _connection.DeleteAll<SavedContact>();
            }
        }

        /// <summary>
        /// A literal-name raw DELETE, equivalent to DeleteAllSavedContacts.
        /// </summary>
        public void TruncateTableSavedContact()
        {
            lock (locker)
            {
                _connection.Execute("DELETE FROM SavedContact");
            }
        }



        /// <summary>
        /// Binds id to the ? placeholder, so the value is sent as a parameter and not spliced into
        /// the SQL text. Every matching row is loaded into a list, and the answer is true when the
        /// list holds at least one, false when it is empty.
        /// </summary>
        public bool CheckContactExists(string id)
        {
            lock (locker)
            {
                var savedContacts = _connection.Query<SavedContact>("SELECT * FROM SavedContact WHERE IdContact = ?", id).ToList();
                if (savedContacts.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Adds the contact only when its IdContact is not saved yet; an existing row is left as it
        /// is, not updated. Before the insert, every row outside the 100 highest IDs is deleted, so
        /// the table ends with at most 101 rows. Example: IDs 1 to 150 present and a new contact
        /// arrives; rows 1 to 50 go, 51 to 150 stay, and the insert brings the count to 101.
        /// </summary>
        public void DeleteAndAddContact(SavedContact sc)
        { 
            lock (locker)
            {
                //if contact being added doesn't exist
                if (!CheckContactExists(sc.IdContact.ToString()))
                {
                    //keep only the 100 most recent contacts before adding the new one
                    _connection.Execute("delete from SavedContact where ID not in (select ID from SavedContact order by ID desc limit 100)");
                    // AddSavedContact takes the same lock again, which succeeds because this
                    // thread already owns it. Because of that, the check, the trim and the insert
                    // form one unit as seen by other locked callers.
                    AddSavedContact(sc);
                }
            }
        }


        #endregion Saved Contacts


        #region Saved Notifications

        public int CountSavedNotifications()
        {
            lock (locker)
            {
                return _connection.Table<SavedNotification>().Count();
            }
        }

        /// <summary>
        /// A plain insert; GetSavedNotification and DeleteSavedNotification later find the row by
        /// its ID.
        /// </summary>
        public void AddSavedNotification(SavedNotification ne)
        {
            lock (locker)
            {
                _connection.Insert(ne);
            }
        }

        public IEnumerable<SavedNotification> GetSavedNotifications()
        {
            lock (locker)
            {
                return (from t in _connection.Table<SavedNotification>() select t).ToList();
            }
        }

        /// <summary>
        /// Matches on ID and returns null when no notification has it.
        /// </summary>
        public SavedNotification GetSavedNotification(int id)
        {
            lock (locker)
            {
                return _connection.Table<SavedNotification>().FirstOrDefault(t => t.ID == id);
            }
        }

        /// <summary>
        /// Deletes by primary key; a missing key deletes nothing and is not an error.
        /// </summary>
        public void DeleteSavedNotification(int id)
        {
            _connection.Delete<SavedNotification>(id);
        }

        /// <summary>
        /// Clears the rows and keeps the table, so new notifications can be inserted right away.
        /// </summary>
        public void DeleteAllSavedNotifications()
        {
            lock (locker)
            {
                _connection.DeleteAll<SavedNotification>();
            }
        }

        public void TruncateTableNotification()
        {
            lock (locker)
            {
                _connection.Execute("DELETE FROM Notification");
            }
        }

        #endregion Saved Notifications


        #region Saved Agenda Items

        public int CountSavedAgendaItems()
        {
            lock (locker)
            {
                return _connection.Table<SavedAgendaItem>().Count();
            }
        }

        /// <summary>
        /// Builds the row here: ItemID comes from itemid, and CreatedOn is stamped with
        /// DateTime.Now, the device's local clock at the moment of the call.
        /// </summary>
        public void AddSavedAgendaItem(int itemid, string type)
        {
            lock (locker)
            {
                var ne = new SavedAgendaItem(){ ItemID = itemid, CreatedOn = DateTime.Now };
                _connection.Insert(ne);
            }
        }

        public IEnumerable<SavedAgendaItem> GetSavedAgendaItems()
        {
            lock (locker)
            {
                return (from t in _connection.Table<SavedAgendaItem>() select t).ToList();
            }
        }

        /// <summary>
        /// Matches on ID and returns null when absent.
        /// </summary>
        public SavedAgendaItem GetSavedAgendaItem(int id)
        {
            lock (locker)
            {
                return _connection.Table<SavedAgendaItem>().FirstOrDefault(t => t.ID == id);
            }
        }

        /// <summary>
        /// Deletes by primary key; a key with no row leaves the table unchanged.
        /// </summary>
        public void DeleteSavedAgendaItem(int id)
        {
            _connection.Delete<SavedAgendaItem>(id);
        }

        public void DeleteAllSavedAgendaItems()
        {
            lock (locker)
            {
                _connection.DeleteAll<SavedAgendaItem>();
            }
        }

        /// <summary>
        /// Raw-SQL counterpart of DeleteAllSavedAgendaItems; the literal table name must match the
        /// mapped name.
        /// </summary>
        public void TruncateTableSavedAgendaItem()
        {
            lock (locker)
            {
                _connection.Execute("DELETE FROM SavedAgendaItem");
            }
        }

        #endregion Saved Agenda Items
        
		#region Vendors
		
		/// <summary>
		/// Replaces the cached vendor profile with one row built from 25 positional strings:
		/// identity, permission flags, menu flags, language and version. Every parameter is a
		/// string, so swapping two arguments still compiles and stores values in the wrong columns;
		/// callers must keep this order. Note that versaoximo lands in VersaoJALVIRO and that
		/// permlead is assigned last, to PermissaoLead.
		/// </summary>
		public void AddVendorCache(string nome, string nomeAgencia, string hash, string id, string foto, string nImoveis, 
			string permcli, string permprop, string permprom, string permprosp, string permimo, string permgraf, 
			string permtot, string permlead, string menuimo, string menucli, string menuprop, string menuprom, string menuprosp, 
			string menuagend, string menupedido, string menuleads, string menuCombos, string language, string versaoximo)
        {
            // One lock over the clear and the insert, so no reader sees the table empty or with
            // two rows in between.
            lock (locker)
            {
                // The clear runs first, so once the insert finishes the table holds exactly the
                // new row. GetVendorCache and CheckLogged rely on that.
                DeleteAllVendorCaches();
                DeleteVendorCache();
                var d = new VendorCache()
                { 
                    Nome=nome, NomeAgencia=nomeAgencia, Hash=hash, IdVendor=id, Foto=foto, NImoveis=nImoveis, 
                    PermissaoCliente=permcli, PermissaoProprietario=permprop, PermissaoPromotor=permprom,
                    PermissaoProspeccao=permprosp, PermissaoImovel=permimo, PermissaoGrafico=permgraf,
					PermissaoTotalizador=permtot,
                    MenuImo=menuimo, MenuCli=menucli, MenuProp=menuprop, MenuProm=menuprom, MenuProsp=menuprosp, 
                    MenuAgenda=menuagend, MenuPedido=menupedido, MenuLeads=menuleads,
                    MenuCombos=menuCombos, Language=language, VersaoJALVIRO=versaoximo, PermissaoLead=permlead
                };
				// After this insert, CheckLogged reports true until something clears the table.
				_connection.Insert(d);
            }
        }

        /// <summary>
        /// Last throws InvalidOperationException when no vendor is cached, so CheckLogged is the
        /// way to find out beforehand. Because AddVendorCache keeps a single row, Last returns that
        /// row.
        /// </summary>
        public VendorCache GetVendorCache() {
            lock (locker)
            {
                return this._connection.Table<VendorCache>().Last();
            }
        }

		
		/// <summary>
		/// Empties the table and keeps its schema; CheckLogged returns false afterwards.
		/// </summary>
		public void DeleteAllVendorCaches()
        {
            lock (locker)
            {

                 _connection.DeleteAll<VendorCache>();
            }
        }


        /// <summary>
        /// Removes only the row whose primary key is 0. Other rows stay, and a missing key is not
        /// an error.
        /// </summary>
        public void DeleteVendorCache()
        {
            lock (locker)
            {
				_connection.Delete<VendorCache>(0);
            }
        }

        /// <summary>
        /// True as soon as any vendor row exists, whatever it contains. That row is written by
        /// AddVendorCache and stays until a delete, truncate or drop clears the table.
        /// </summary>
        public bool CheckLogged()
        {
            lock (locker)
            {
                if (_connection.Table<VendorCache>().Count() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same result as DeleteAllVendorCaches, done with raw SQL against the literal table name.
        /// </summary>
        public void TruncateTableVendor()
        {
            lock (locker)
            {
                _connection.Execute("DELETE FROM VendorCache");
            }
        }
        #endregion

        #region VersionCache
        /// <summary>
        /// Inserts without clearing earlier rows; GetVersionCache reads the last one.
        /// </summary>
        public void AddVersionCache(VersionCache ver)
        {
            lock (locker)
            {
                _connection.Insert(ver);
            }
        }
        /// <summary>
        /// Worth checking before GetVersionCache, which throws on an empty table.
        /// </summary>
        public int CountVersion()
        {
            lock (locker)
            {
                return _connection.Table<VersionCache>().Count();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the table is empty. With no ORDER BY, which row
        /// comes last is up to SQLite's scan order.
        /// </summary>
        public VersionCache GetVersionCache()
        {
            lock (locker)
            {
                return this._connection.Table<VersionCache>().Last();
            }
        }

        public void DeleteAllVersionCaches()
        {
            lock (locker)
            {

                _connection.DeleteAll<VersionCache>();
            }
        }


        /// <summary>
        /// Removes only the row with primary key 0; any other version rows stay.
        /// </summary>
        public void DeleteVersionCache()
        {
            lock (locker)
            {
                _connection.Delete<VersionCache>(0);
            }
        }
        #endregion

        #region Paises

        public int CountPaises()
        {
            lock (locker)
            {
                return _connection.Table<PaisCache>().Count();
            }
        }

        public void AddPais(PaisCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Replaces the country list. DeleteAll empties the table, then InsertAll with true runs
        /// every insert in one transaction. The delete is outside that transaction, so a failing
        /// row rolls back the inserts but leaves the table empty. Example: a list of 3 leaves 3
        /// rows; an empty list leaves none.
        /// </summary>
        public void AddAllPaises(List<PaisCache> f)
        {
            // The clear and the insert run under the same lock, so another writer cannot
            // interleave between them.
            lock (locker)
            {
                _connection.DeleteAll<PaisCache>();
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<PaisCache> GetPaises()
        {
            lock (locker)
            {
                return (from t in _connection.Table<PaisCache>() select t).ToList();
            }
        }

        #endregion Paises

        #region Distrito

        public int CountDistritos()
        {
            lock (locker)
            {
                return _connection.Table<DistritoCache>().Count();
            }
        }

        public void AddDistrito(DistritoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Same replace pattern as AddAllPaises: the old districts are removed and the new list is
        /// inserted in one transaction.
        /// </summary>
        public void AddAllDistritos(List<DistritoCache> f)
        {
            lock (locker)
            {
                _connection.DeleteAll<DistritoCache>();
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<DistritoCache> GetDistritos()
        {
            lock (locker)
            {
                return (from t in _connection.Table<DistritoCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Keeps only rows whose PD equals pd exactly. No match gives an empty list, not null.
        /// </summary>
        public IEnumerable<DistritoCache> GetDistritos(string pd)
        {
            lock (locker)
            {
                return (from t in _connection.Table<DistritoCache>() select t).Where(s => s.PD == pd).ToList();
            }
        }

        #endregion Distrito


        #region Concelho

        public int CountConcelhos()
        {
            lock (locker)
            {
                return _connection.Table<ConcelhoCache>().Count();
            }
        }

        public void AddConcelho(ConcelhoCache f)
        {
            _connection.Insert(f);
        }

        /// <summary>
        /// Unlike AddAllPaises and AddAllDistritos, this clears nothing first. The batch is added
        /// in one transaction next to the rows already cached.
        /// </summary>
        public void AddAllConcelhos(List<ConcelhoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<ConcelhoCache> GetConcelhos()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ConcelhoCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Returns the rows whose DD equals dd, or an empty list.
        /// </summary>
        public IEnumerable<ConcelhoCache> GetConcelhos(string dd)
        {
            lock (locker)
            {
                return (from t in _connection.Table<ConcelhoCache>() select t).Where(s => s.DD == dd).ToList();
            }
        }

        #endregion Concelho

        #region Freguesia

        public int CountFreguesias()
        {
            lock (locker)
            {
                return _connection.Table<FreguesiaCache>().Count();
            }
        }

        public void AddFreguesia(FreguesiaCache f)
        {
            _connection.Insert(f);
        }

        /// <summary>
        /// Appends the batch in one transaction; existing parish rows are kept.
        /// </summary>
        public void AddAllFreguesias(List<FreguesiaCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<FreguesiaCache> GetFreguesias()
        {
            lock (locker)
            {
                return (from t in _connection.Table<FreguesiaCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Both CC and DD have to match. Example: a row with the requested CC but a different DD is
        /// left out, so equal CC values under different DD values stay apart.
        /// </summary>
        public IEnumerable<FreguesiaCache> GetFreguesias(string cc, string dd)
        {
            lock (locker)
            {
                return (from t in _connection.Table<FreguesiaCache>() select t).Where(s => (s.CC == cc && s.DD == dd)).ToList();
            }
        }

        #endregion Freguesia

        #region ImovelTipos

        public int CountImovelTipos()
        {
            lock (locker)
            {
                return _connection.Table<ImovelTiposCache>().Count();
            }
        }

        public void AddImovelTipo(ImovelTiposCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Appends in a single transaction without clearing; a failure rolls back the whole batch.
        /// </summary>
        public void AddAllImovelTipos(List<ImovelTiposCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<ImovelTiposCache> GetImovelTipos()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ImovelTiposCache>() select t).ToList();
            }
        }

        #endregion ImovelTipos

        #region ImovelTipologiasCache

        public int CountTipologias()
        {
            lock (locker)
            {
                return _connection.Table<ImovelTipologiasCache>().Count();
            }
        }

        public void AddTipologias(ImovelTipologiasCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Like AddAllImovelTipos, the batch is added in one transaction on top of existing rows.
        /// </summary>
        public void AddAllTipologias(List<ImovelTipologiasCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<ImovelTipologiasCache> GetTipologias()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ImovelTipologiasCache>() select t).ToList();
            }
        }

        #endregion ImovelTipologiasCache

        #region Origens

        public int CountOrigens()
        {
            lock (locker)
            {
                return _connection.Table<OrigemCache>().Count();
            }
        }

        public void AddOrigem(OrigemCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// One transaction for the whole list; nothing already cached is removed.
        /// </summary>
        public void AddAllOrigens(List<OrigemCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f,true);
            }
        }

        public IEnumerable<OrigemCache> GetOrigens()
        {
            lock (locker)
            {
                return (from t in _connection.Table<OrigemCache>() select t).ToList();
            }
        }

        #endregion Origens

        #region Interesses

        public int CountInteresses()
        {
            lock (locker)
            {
                return _connection.Table<InteresseCache>().Count();
            }
        }

        public void AddInteresse(InteresseCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Appends the list atomically; earlier interest rows stay.
        /// </summary>
        public void AddAllInteresses(List<InteresseCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<InteresseCache> GetInteresses()
        {
            lock (locker)
            {
                return (from t in _connection.Table<InteresseCache>() select t).ToList();
            }
        }

        #endregion Interesses

        #region Angariadores

        public int CountAngariadores()
        {
            lock (locker)
            {
                return _connection.Table<AngariadorCache>().Count();
            }
        }

        public void AddAngariador(AngariadorCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Appends atomically; the table is never cleared here.
        /// </summary>
        public void AddAllAngariadores(List<AngariadorCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<AngariadorCache> GetAngariadores()
        {
            lock (locker)
            {
                return (from t in _connection.Table<AngariadorCache>() select t).ToList();
            }
        }

        #endregion Angariadores


        #region Anuncios Cache

        public int CountAnuncios()
        {
            lock (locker)
            {
                return _connection.Table<AnuncioCache>().Count();
            }
        }

        /// <summary>
        /// Named AddAccao but takes an AnuncioCache. C# overload resolution picks between this and
        /// the AccaoCache overload by the argument's static type, so the type decides which table
        /// is written.
        /// </summary>
        public void AddAccao(AnuncioCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Appends every advert in one transaction; existing ones stay.
        /// </summary>
        public void AddAllAnuncios(List<AnuncioCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<AnuncioCache> GetAnuncios()
        {
            lock (locker)
            {
                return (from t in _connection.Table<AnuncioCache>() select t).ToList();
            }
        }

        #endregion Anuncios Cache

        #region Accoes

        public int CountAccoes()
        {
            lock (locker)
            {
                return _connection.Table<AccaoCache>().Count();
            }
        }

        /// <summary>
        /// The AccaoCache overload of AddAccao; it writes to the actions table.
        /// </summary>
        public void AddAccao(AccaoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Adds the batch in one transaction. Calling DeleteAllAccaoCaches first turns this into a
        /// full replace.
        /// </summary>
        public void AddAllAccoes(List<AccaoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<AccaoCache> GetAccoes()
        {
            lock (locker)
            {
                return (from t in _connection.Table<AccaoCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Empties the actions table but keeps its schema, so AddAllAccoes can refill it right
        /// away.
        /// </summary>
        public void DeleteAllAccaoCaches()
        {
            lock (locker)
            {

                _connection.DeleteAll<AccaoCache>();
            }
        }

        #endregion Accoes

        #region Estados

        public int CountEstados()
        {
            lock (locker)
            {
                return _connection.Table<EstadoCache>().Count();
            }
        }

        public void AddEstado(EstadoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// The batch is inserted atomically; existing states are kept.
        /// </summary>
        public void AddAllEstados(List<EstadoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<EstadoCache> GetEstados()
        {
            lock (locker)
            {
                return (from t in _connection.Table<EstadoCache>() select t).ToList();
            }
        }

        #endregion Estados

        #region Empreendimentos

        public int CountEmpreendimentos()
        {
            lock (locker)
            {
                return _connection.Table<EmpCache>().Count();
            }
        }

        public void AddEmpreendimento(EmpCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Appends every development in one transaction without clearing.
        /// </summary>
        public void AddAllEmpreendimentos(List<EmpCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<EmpCache> GetEmpreendimentos()
        {
            lock (locker)
            {
                return (from t in _connection.Table<EmpCache>() select t).ToList();
            }
        }

        #endregion Empreendimentos

        #region Cliente Estados

        public int CountCliEstados()
        {
            lock (locker)
            {
                return _connection.Table<ClienteEstadoCache>().Count();
            }
        }

        public void AddCliEstado(ClienteEstadoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// One transaction for the list, added after the rows already cached.
        /// </summary>
        public void AddAllCliEstados(List<ClienteEstadoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<ClienteEstadoCache> GetCliEstados()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ClienteEstadoCache>() select t).ToList();
            }
        }

        #endregion Cliente Estados

        #region Negocio

        public int CountNegocios()
        {
            lock (locker)
            {
                return _connection.Table<NegocioCache>().Count();
            }
        }

        public void AddNegocio(NegocioCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Adds the list atomically on top of existing rows.
        /// </summary>
        public void AddAllNegocios(List<NegocioCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<NegocioCache> GetNegocios()
        {
            lock (locker)
            {
                return (from t in _connection.Table<NegocioCache>() select t).ToList();
            }
        }

        #endregion Negocio

        #region Objectivos

        public int CountObjectivos()
        {
            lock (locker)
            {
                return _connection.Table<ObjectivoCache>().Count();
            }
        }

        public void AddObjectivo(ObjectivoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// The batch goes in one transaction; nothing is cleared beforehand.
        /// </summary>
        public void AddAllObjectivos(List<ObjectivoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<ObjectivoCache> GetObjectivos()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ObjectivoCache>() select t).ToList();
            }
        }

        #endregion Objectivos

        #region ImovelSubtipos

        public int CountImovelSubTipos()
        {
            lock (locker)
            {
                return _connection.Table<ImovelSubtipoCache>().Count();
            }
        }

        public void AddImovelSubTipo(ImovelSubtipoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Appends every subtype in one transaction; existing rows stay.
        /// </summary>
        public void AddAllImovelSubTipos(List<ImovelSubtipoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<ImovelSubtipoCache> GetImovelSubTipos()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ImovelSubtipoCache>() select t).ToList();
            }
        }

        #endregion ImovelSubtipos

        #region Divisao

        public int CountDivisoes()
        {
            lock (locker)
            {
                return _connection.Table<DivisaoCache>().Count();
            }
        }

        public void AddDivisao(DivisaoCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Inserts the list in one transaction, keeping the divisions already cached.
        /// </summary>
        public void AddAllDivisoes(List<DivisaoCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<DivisaoCache> GetDivisoes()
        {
            lock (locker)
            {
                return (from t in _connection.Table<DivisaoCache>() select t).ToList();
            }
        }

        #endregion Divisao

        #region Concorrencias

        public int CountConcorrencias()
        {
            lock (locker)
            {
                return _connection.Table<ConcorrenciaCache>().Count();
            }
        }

        public void AddConcorrencia(ConcorrenciaCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        /// <summary>
        /// Adds every row atomically; earlier rows are not removed.
        /// </summary>
        public void AddAllConcorrencias(List<ConcorrenciaCache> f)
        {
            lock (locker)
            {
                _connection.InsertAll(f, true);
            }
        }

        public IEnumerable<ConcorrenciaCache> GetConcorrencias()
        {
            lock (locker)
            {
                return (from t in _connection.Table<ConcorrenciaCache>() select t).ToList();
            }
        }

        #endregion Concorrencias

        #region GetsNotifs

        public int CountNotifs()
        {
            lock (locker)
            {
                return _connection.Table<GetsNotifCache>().Count();
            }
        }

        /// <summary>
        /// A single insert; this region has no bulk insert, so rows arrive one call at a time.
        /// </summary>
        public void AddNotifs(GetsNotifCache f)
        {
            lock (locker)
            {
                _connection.Insert(f);
            }
        }

        public IEnumerable<GetsNotifCache> GetNotifs()
        {
            lock (locker)
            {
                return (from t in _connection.Table<GetsNotifCache>() select t).ToList();
            }
        }

        /// <summary>
        /// Empties the table and keeps its schema; CountNotifs returns 0 afterwards.
        /// </summary>
        public void DeleteAllGetNotifs()
        {
            lock (locker)
            {

                _connection.DeleteAll<GetsNotifCache>();
            }
        }

        #endregion GetsNotifs
    }
}
