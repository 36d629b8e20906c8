/*
 * Connects AutoCAD document and database events to the "Area Stabilization" palette control and to
 * the surfaces form, and defines the commands that open them. Initialize sets the UI culture,
 * subscribes to document-collection events and hooks the document that is already active. On
 * activation the selection and command events and the database erase/modify handlers are attached;
 * on deactivation they are removed, and the database handlers are held by only one document at a
 * time. The command name saved between CommandWillStart and CommandEnded lets the database
 * handlers skip UNDO and U. Erasure clears direction or area-code keys in the owning polyline's
 * xdata, while modification and selection highlight rows in the control by handle.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System.Globalization;
using System.Threading;



namespace SolteVel.Stabilization
{
    // Defines commands that are available to users


    public class clsCommands : IExtensionApplication
    {
       
        #region Variables
        /// <summary>
        /// The document manager. Its four collection events are subscribed once in Initialize and
        /// are never unsubscribed in this class.
        /// </summary>
        private DocumentCollection _documentCollection;
        /// <summary>
        /// Counts how many times the three document events have been added: plus one on each
        /// activation and minus one on each deactivation. It is a single total shared by all
        /// documents, so it guards removal but does not identify which document holds the handlers.
        /// </summary>
        private int nDocumentEventsHooked;
        /// <summary>
        /// Set by CommandWillStart and reset to "" by CommandEnded. The database handlers read it
        /// so they do nothing while UNDO or U is running.
        /// </summary>
        private string _globalCommandName = "";
        // Variable to check if the event is active a selection mode.
        static bool _isInEvent = false;
        /// <summary>
        /// Created lazily by MILEREX_SOUNDINGS_STABILIZATION_PALETTE. While it is null, the
        /// doBefore/doAfter helpers return without reaching the control.
        /// </summary>
        static PaletteSet _ps = null;
        /// <summary>
        /// The modeless surfaces form. When it exists, it is re-initialised on every document
        /// activation and after UNDO or U ends.
        /// </summary>
        static public frmCreateSurfaces _frmCreateSurfaces = null;
        /// <summary>
        /// The control hosted in the palette. Every database and selection handler returns early
        /// while it is null.
        /// </summary>
        static ucAreaStabilization _uc = null;
        public static clsCommands Instance = null;
        /// <summary>
        /// The one document whose Database carries the erase/modify handlers. Its Editor is also
        /// the source of the implied selection.
        /// </summary>
        static Document _currentHandlerDoc = null;
        /// <summary>
        /// Holds either the load message with the culture name or the exception message from
        /// Initialize.
        /// </summary>
        static string _sLoadstatus = "";
        // Area stabilization is currently manually added if true.
        static public bool _bAddingArea = false;
        
        #endregion

        #region Property

        #endregion

        #region Methods


        #region Application level commands

        // Init of the PaletteSet and instance of the ucAreaStabilization in it.
        public void Initialize() 
        {
            // Set before anything that can fail, so the static Instance is available even when
            // culture setup throws.
            Instance = this;
            try
            {
                // Only CurrentUICulture is changed below. CurrentCulture stays as it was, so
                // resource lookup changes but number and date formatting are unaffected.
                System.Globalization.CultureInfo customCulture = System.Globalization.CultureInfo.CreateSpecificCulture("fi-FI");

                System.Threading.Thread.CurrentThread.CurrentUICulture = customCulture;
                _sLoadstatus = "Stabilization loaded ok:" + Thread.CurrentThread.CurrentUICulture.ToString();
                // When no document is open, MdiActiveDocument is null and this line throws. The
                // catch then stores the exception message in _sLoadstatus instead of the success
                // text.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(_sLoadstatus);
            }
            catch (System.Exception ex)
            {
                // The catch writes to the active document's editor only when a document exists.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("NOTE:" + ex.Message);
                _sLoadstatus = ex.Message;
            }
            // Add event for doc createdtoberemoved etc.
            _documentCollection = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (_documentCollection != null)
            {
                // These collection-level events drive the per-document hooking. DocumentCreated is
                // subscribed but does nothing, because hooking happens on activation.
                _documentCollection.DocumentCreated += _documentCollection_DocumentCreated;
                _documentCollection.DocumentToBeDestroyed += _documentCollection_DocumentToBeDestroyed;
                _documentCollection.DocumentActivated += _documentCollection_DocumentActivated;
                _documentCollection.DocumentToBeDeactivated += _documentCollection_DocumentToBeDeactivated;
            }
            // A document that is already open at load time raises no DocumentActivated event, so
            // the document and database events are hooked and the activation steps run here once.
            Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (activeDoc != null)
            {
                // These are the same subscriptions _documentCollection_DocumentActivated makes, so
                // deactivation can remove them the same way for this first document.
                activeDoc.ImpliedSelectionChanged += Document_ImpliedSelectionChanged;
                nDocumentEventsHooked++;
                activeDoc.CommandWillStart += Document_CommandWillStart;
                activeDoc.CommandEnded += Document_CommandEnded;
                // Records activeDoc as _currentHandlerDoc, so a later DocumentActivated for the
                // same document does not attach the database handlers again.
                this.addEraseHandler(activeDoc);
            }
            // Runs even when activeDoc is null. doAfterDocActivated still re-initialises an open
            // surfaces form before it returns on the null document.
            doAfterDocActivated(activeDoc);
            
        }
        private void _documentCollection_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
        }
        // Remove all selection/object events related to the document.
        private void _documentCollection_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // Remove app level commands, etc, that are binded to the document.
            doBeforeDocDestroyed(e.Document);
            
        }
        // Add all selection/object events related to the document.
        private void _documentCollection_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            
            // Listen also the document level events.
            if (e.Document == null)
            {
                // Without a document there is nothing to subscribe to, and the activation
                // callbacks are skipped entirely.
                return;
            }
            e.Document.ImpliedSelectionChanged += Document_ImpliedSelectionChanged;
            // Keeps the counter in step with the subscriptions, so the next deactivation removes
            // them.
            nDocumentEventsHooked++;
            e.Document.CommandWillStart += Document_CommandWillStart;
            e.Document.CommandEnded += Document_CommandEnded;
            
            // This is a no-op if this document already holds the database handlers.
            this.addEraseHandler(e.Document);
            
            doAfterDocActivated(e.Document);
         
        }
        // Remember the name of the last command to be able to refresh the columns when undo.
        private void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            // UNDO and U are skipped by both database handlers, so the surfaces form is refreshed
            // here once the command has finished.
            if (e.GlobalCommandName== "UNDO" || e.GlobalCommandName == "U")
            {
                if (_frmCreateSurfaces != null)
                {
                    _frmCreateSurfaces.Init();
                }
            }
            // Cleared so that database events raised outside any command are processed again.
            _globalCommandName = "";
        }
        // Remember the name of the command before it starts.
        private void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            _globalCommandName = e.GlobalCommandName;
        }
        // Remove all selection/object events related to the document.
        private void _documentCollection_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {

           
            // Unsubscribes only when some subscription has been counted. For example, one
            // activation followed by one deactivation takes the counter 1 → 0.
            if (nDocumentEventsHooked > 0)
            {
                e.Document.ImpliedSelectionChanged -= Document_ImpliedSelectionChanged;
                e.Document.CommandWillStart -= Document_CommandWillStart;
                e.Document.CommandEnded -= Document_CommandEnded;
                nDocumentEventsHooked--;
            }
            // Detaches the database handlers only if e.Document is the document that holds them.
            removeEraseHandler(e.Document);
            // Remove app level commands, etc, that are binded to the document.
            doBeforeDocDeActivated(e.Document);
        }
        // Catch all DbObject changed events.
        public void addEraseHandler(Document doc)
        {
            // Just one.
            if (doc == _currentHandlerDoc)
            {
                // The document already has both handlers. Adding them again would make each erase
                // or modify run twice.
                return;
            }
            if (doc != null)
            {
                doc.Database.ObjectErased += Database_ObjectErased;
                doc.Database.ObjectModified += Database_ObjectModified;
                // Replaces the previous holder. removeEraseHandler sets this back to null on
                // deactivation, so the next activated document can be hooked.
                _currentHandlerDoc = doc;
            }
        }

        private void Database_ObjectModified(object sender, ObjectEventArgs e)
        {
            // Edits made while an area is being added manually must not move the row selection.
            if (_bAddingArea)
            {
                return;
            }
            // Should not be null at this point any more
            if (_uc == null)
            {
                return;
            }
            // Changes the control makes itself while filling its data are ignored.
            if (_uc.isProgramFillingData())
            {
                return;
            }
            if (!string.IsNullOrEmpty(_globalCommandName))
            {
                // Database events raised during UNDO or U are ignored. The form is refreshed in
                // CommandEnded instead.
                if (_globalCommandName == "UNDO" || _globalCommandName == "U")
                {
                    return;
                }
            }
            try
            {
                DBObject dbo = e.DBObject;
                if (dbo == null)
                {
                    return;
                }
                string sHandle = null;
                // An area polyline is identified by its own handle.
                if (dbo is Polyline)
                {
                       sHandle = dbo.Handle.ToString();
                }
                // Lines and circles are mapped to their area through the HANDLE_OWNER value in
                // their xdata. A Polyline never enters this branch, so its own handle is kept.
                if (dbo is Line || dbo is Circle)
                {
                    // If user modifies the object with the program, the command is counted as active transaction, so check that
                    // the transaction is not "active" state.
                    if (e.DBObject.Database.TransactionManager.NumberOfActiveTransactions == 0)
                    {
                        // Opened on the modified object's own database, which is not necessarily
                        // the active document's.
                        using (clsTransaction tr = new clsTransaction(e.DBObject.Database))
                        {
                            // Direction Line or the AreaCode Mtext is changed.
                            clsXdataList x = clsXdata.XDataGet(tr, dbo.ObjectId);
                            if (x == null)
                            {
                                // An entity without xdata is not part of an area, so no row is
                                // selected.
                                return;
                            }
                            string sHandleOwner = x.valueString(clsConst.HANDLE_OWNER);
                            if (sHandleOwner == null)
                            {
                                return;
                            }
                            if (sHandleOwner != null)
                            {
                                sHandle = sHandleOwner;
                            }
                        }
                    }
                }
              
                // Only a resolved handle selects a row. For example, a Line whose xdata has
                // HANDLE_OWNER "2A" calls setActiveRowByHandle("2A", ref 0, true).
                if (!string.IsNullOrEmpty(sHandle))
                {
                    int nRowIndex = 0;
                    _uc.setActiveRowByHandle(sHandle, ref nRowIndex, true);

                }
            }
            catch (System.Exception eq)
            {
                // Every exception is swallowed, so a failed lookup leaves the control's selection
                // unchanged.
                string s = eq.Message;
            }
        }
        // Remove events except of the removeSelectionEvents.
        public Document removeEraseHandler(Document doc)
        {
            // Detaches only when doc holds the handlers and then returns null. Otherwise it
            // returns whichever document still holds them, which may itself be null.
            if (_currentHandlerDoc == doc)
            {
                // Remove the event.
                _currentHandlerDoc.Database.ObjectErased -= Database_ObjectErased;
                _currentHandlerDoc.Database.ObjectModified -= Database_ObjectModified;
                _currentHandlerDoc = null;
                return null;
             }
            return _currentHandlerDoc;
        }

        // Handles the Layer, Line or Mtext with xdata erasure handling in AreaStabilization data. Line direction or Mtext areacode value is removed.
        private void Database_ObjectErased(object sender, ObjectErasedEventArgs e)
        {
            // Uses the same guards as Database_ObjectModified except _bAddingArea, so erasures are
            // handled during manual area addition too.
            if (_uc == null) 
            {
                return;
            }
            if (_uc.isProgramFillingData())
            {
                return;
            }
            if (!string.IsNullOrEmpty(_globalCommandName))
            {
                if (_globalCommandName == "UNDO" || _globalCommandName == "U")
                {
                    return;
                }
            }
            try
            {
                DBObject dbo = e.DBObject;
                if (dbo == null)
                {
                    return;
                }
                // All four types are read. Only Line and MText set a key on the owner, so erasing
                // a Polyline or Circle never leads to a commit.
                if (dbo is Line || dbo is Polyline || dbo is Circle || dbo is MText)
                {
                    using (clsTransaction tr = new clsTransaction(e.DBObject.Database))
                    {
                        bool bCommit = false;
                        clsXdataList x = clsXdata.XDataGet(tr, dbo);
                        if (x == null)
                        {
                            return;
                        }
                        // Read as an object so that the string test below can reject non-string
                        // xdata values.
                        object sHandleOwner = x.valueObject(clsConst.HANDLE_OWNER);
                        if (sHandleOwner == null)
                        {
                            return;
                        }

                        if (sHandleOwner is string)
                        {
                            string sOwner = sHandleOwner as string;
                            // The owner polyline is opened for write by its handle string. If the
                            // result is not a Polyline it becomes null, xOwner stays null and
                            // nothing is written.
                            Polyline polyArea = tr.GetObject(sOwner, OpenMode.ForWrite, false, true) as Polyline;
                            clsXdataList xOwner = polyArea != null ? clsXdata.XDataGet(tr, polyArea) : null;
                            if (xOwner != null)
                            {
                                // The Line is direction of the area and should be removed.
                                if (dbo is Line)
                                {
                                    // When the erased object is a Line whose owner resolves to an
                                    // area Polyline, HANDLEDIR is set to an empty string in the
                                    // polyline's xdata list.
                                    xOwner.addKeyValuePair(clsConst.HANDLEDIR, "");
                                    bCommit = true;
                                }
                                // Areacode is Mtext.
                                else if (dbo is MText)
                                {
                                    // An erased MText clears the owner's area-code handle, just as
                                    // an erased Line clears its direction.
                                    xOwner.addKeyValuePair(clsConst.HANDLE_AREACODE_MTEXT, "");
                                    bCommit = true;
                                }
                                // Writes the whole modified list back onto the owner polyline
                                // inside the same transaction.
                                if (bCommit)
                                    clsXdata.XDataAdd(tr, polyArea.ObjectId, xOwner);
                            }
                        }
                        // If some xdat is changed by program and commit is caused by "UNDO" command.
                        // For some reason the Database events are fired AFTER the command is ended in the:
                        // Database_ObjectModified and Database_ObjectEarsed.
                        if (bCommit)
                        {
                            // Commits only when an owner key was cleared. Otherwise the
                            // transaction ends without a commit.
                            tr.Commit();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
              
            }
        }
        // Selection change event
        private void Document_ImpliedSelectionChanged(object sender, EventArgs e)
        {

            // The flag is static, so a selection change raised while selectionChanged is running
            // is ignored rather than handled recursively.
            if (_isInEvent)
            {
                return;
            }
            _isInEvent = true;
            this.selectionChanged();
            _isInEvent = false;
         
        }
        /// <summary>
        /// Selecting rows based on selecting objects in drawing window.
        /// </summary>
        private void selectionChanged()
        {
            if (_uc == null)
            {
                return;
            }
            if (_currentHandlerDoc == null)
            {
             return;
            }
            // Reads the pickfirst set from the document that holds the database handlers, not from
            // whatever document happens to be active.
            PromptSelectionResult prSelResult = _currentHandlerDoc.Editor.SelectImplied();
                    
            if (prSelResult == null)
            {
                return;
            }
                    
            if (prSelResult.Value == null)
            {
                return;
             }
            if (prSelResult.Value != null)
            {
                SelectionSet ss = prSelResult.Value;

                if (ss == null)
                {
                    return;
                }
                // Uses the constructor without a database argument, unlike the handlers above,
                // which pass the event object's database.
                using (clsTransaction tr = new clsTransaction())
                {
                    // Passed by ref for every entity but incremented only after a Polyline. For
                    // example, two selected polylines are sent with 0 and then 1, plus any change
                    // setActiveRowByHandle made to the value.
                    int nRowIndex = 0;
                    foreach (ObjectId objectId in ss.GetObjectIds())
                    {
                        DBObject dbObj = tr.GetObject(objectId);

                        if (dbObj == null)
                        {
                            continue;
                        }
                        if (dbObj is Polyline)
                        {
                            clsXdataList x = clsXdata.XDataGet(tr, dbObj);
                            if (x == null)
                            {
                                continue;
                            }
                            // A polyline's row is found by its HANDLE key, whereas MText and Line
                            // below use HANDLE_OWNER to reach their area's row.
                            string handle = x.valueString(clsConst.HANDLE);
                            _uc.setActiveRowByHandle(handle, ref nRowIndex, false);
                            nRowIndex++;
                        }
                        else if (dbObj is MText)
                        {
                            clsXdataList x = clsXdata.XDataGet(tr, dbObj);
                            if (x == null)
                            {
                                continue;
                            }
                               
                            string handle = x.valueString(clsConst.HANDLE_OWNER);
                            _uc.setActiveRowByHandle(handle, ref nRowIndex, false);
                        } else if (dbObj is Line)
                        {
                            clsXdataList x = clsXdata.XDataGet(tr, dbObj);
                            if (x == null)
                            {
                                continue;
                            }
                            string handle = x.valueString(clsConst.HANDLE_OWNER);
                            _uc.setActiveRowByHandle(handle, ref nRowIndex, false);
                        }

                   }
                }
            }
        }
        /// <summary>
        /// The palette and control must both exist before the event is passed to the control.
        /// </summary>
        private void doBeforeDocDeActivated(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            if (_ps == null)
            {
                return;
            }
            if (_uc == null)
            {
                return;
            }
            _uc.doBeforeDocDeactivated(doc);
        }
        private void doBeforeDocDestroyed(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            if (_ps == null)
            {
                return;
            }
            if (_uc == null)
            {
                return;
            }
            _uc.doBeforeDocDestroyed(doc);
        }
        private void doAfterDocActivated(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            // Re-init UI's that are opened.
            if (_frmCreateSurfaces != null)
            {
                // Runs before the null-document check, so an open form is re-initialised even when
                // no document is active.
                _frmCreateSurfaces.Init();
            }
            if (doc == null)
            {

                return;
            }
            if (_ps == null)
            {
                return;
            }
            if (_uc == null)
            {
                return;
            }
            _uc.doAfterDocActivated(doc);
        }
        private void doAfterUiClosed(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            if (doc == null) 
            {
                return;
            }
            if (_ps == null)
            {
                return;
            }
            if (_uc == null)
            {
                return;
            }
            _uc.doAfterUiClosed(doc);
        }

        /// <summary>
        /// Nothing is unsubscribed or released when the application unloads.
        /// </summary>
        public void Terminate() { }
        [CommandMethod("MILEREX_LIST_DICTIONARY")]
        public void MILEREX_LIST_DICTIONARY()
        {
			using (var t = new clsTransaction())
            {
                string sResult = "";
				// Fills sResult by ref, and the text is written out through the same transaction
				// wrapper.
				clsDictionary.listDictionary(t, ref sResult);
                t.WriteMessage(sResult);
            }


        }
        [CommandMethod("MILEREX_STAB")]
        public void MILEREX_STAB()
        {
            // A short alias that runs the palette command.
            MILEREX_SOUNDINGS_STABILIZATION_PALETTE();
        }

        [CommandMethod("MILEREX_SOUNDINGS_STABILIZATION_PALETTE")]
        public void MILEREX_SOUNDINGS_STABILIZATION_PALETTE()
        {

            // The palette and control are built once; later calls reuse them. If the control
            // constructor throws, _ps is kept with _uc still null, and every handler then returns
            // early.
            if (_ps == null)
            {
                // name shown on tab
                _ps = new PaletteSet("Area Stabilization");
                _ps.Text = "Area Stabilization";
                // Docking is allowed only on the left or right side.
                _ps.DockEnabled = DockSides.Left | DockSides.Right;
                _ps.Dock = DockSides.Left;
                _ps.Visible = false;
              
                try
                {
                    // Make the user control accessible everywhere.
                    _uc = new ucAreaStabilization(_ps);
                    _ps.Add("Area Stabilization", _uc);
                    _ps.Visible = true;
                }
                catch (System.Exception ex)
                {
                    string ss = ex.Message;
                }


            }
            // Every run re-docks the palette to the left, shows it and gives focus back to the
            // drawing.
            _ps.Dock = DockSides.Left;
            _ps.RecalculateDockSiteLayout();
            _ps.KeepFocus = false;
            _ps.Visible = true;
    
// StateChanged refreshes the control when the palette is shown and calls the close callback when
// it is hidden.
_ps.StateChanged += _ps_StateChanged;
			// Loads the active document into the control immediately, without waiting for a show
			// event.
			doAfterDocActivated(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
        }


        private void _ps_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
            if (_ps == null)
            {
                return;
            }
            if (_uc == null)
            {
                return;
            }
            if (e.NewState == StateEventIndex.Show)
            {
                doAfterDocActivated(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
                   
                // A palette docked at the top is moved back to the left, which is one of the two
                // allowed sides.
                if (_ps.Dock == DockSides.Top)
                {
                    _ps.Dock = DockSides.Left;
                }
            
            }

            // If closed
            else if (e.NewState == StateEventIndex.Hide)
            {
                // Hiding the palette is treated as closing the UI for the active document.
                this.doAfterUiClosed(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
            }
        }
        /// <summary>
        /// Session flag: the command runs in the application context rather than in a single
        /// document's context.
        /// </summary>
        [CommandMethod("MILEREX_SOUNDINGS_STABILIZATION_SURFACE_DLG", CommandFlags.Session)]
        static public void MILEREX_SOUNDINGS_STABILIZATION_SURFACE_DLG()
        {
            try
            {
                // Create new window if it's null.
                if (_frmCreateSurfaces == null)
                {
                    // Created and shown only when no form is held. While _frmCreateSurfaces is
                    // set, the command does nothing.
                    _frmCreateSurfaces = new frmCreateSurfaces();
                    _frmCreateSurfaces.StartPosition = FormStartPosition.CenterParent;
                    _frmCreateSurfaces.Show();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while creating or showing the form is reported in a message box
                // instead of propagating.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

        }
        #endregion
        #endregion

    }
}
