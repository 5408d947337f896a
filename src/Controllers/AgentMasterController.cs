using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using torriRo.DAL;
using torriRo.BO;
using torriRo.Common;
using Syncfusion.JavaScript;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http.Features;

namespace torriRo.Controllers
{
    public class AgentMasterController : Controller
    {
        //this will hold all business logic functions for Agent Entity .
        private AgentBO _AgentBO;

        public AgentMasterController()
        {
            // Each controller instance builds its own AgentBO, which Dispose releases.
            _AgentBO = new AgentBO();
        }

        public IActionResult Index()
        {
            //allow Inline Add in view.
            ViewBag.allowAdd = true;
            //allow Inline Delete in view.
            ViewBag.allowDelete = true;
            //allow Inline Edit in view.
            ViewBag.allowEdit = true;

            ViewBag.ListRecCount = privetecConfig.ListViewRecCount; //row count in first time view display.
            ViewBag.ListPgNavCount = privetecConfig.ListViewPgNavCount; //Page navigation record count display as "1 of 100 pages".

            // Status left by a redirect from AddEditAgent, Update or DeleteAgent is shown only on
            // the first Index request after it, since TempData is read once.
            if (TempData["privetecTempData"] != null)
            {
                ViewBag.Success = TempData["privetecTempData"];
                ViewBag.msg = TempData["msg"];
            }
            
            return View();
        }

        [HttpPost]
        public JsonResult GetAgentViewList([FromBody]DataManager dataRequest)
        {
            return Json(_AgentBO.getListViewRecord(dataRequest,null));
        }

        //This Action method is to get list of Country for Agent List display page.
        [HttpPost]
        public JsonResult GetCountryList([FromBody]DataManager dataRequest)
        {
            return Json(_AgentBO.GetCountryList(dataRequest));
        }

        //This Action method is to handle all CRUDS opertaion in Agent List & Agent detail page.
        [HttpPost]
        public ActionResult AddUpdateData([FromBody]CRUDModel<CountryMaster> addData)
        {
            bool _IsSuccess = false;

            ViewBag.msg = ""; //to clear message in layout page.

            if (TryValidateModel(addData))//Is Model valid ?  Yes 
            {
                try
                {
                    // The grid's Action value is passed through unchanged, so one endpoint serves
                    // every CRUD operation.
                    _IsSuccess = _AgentBO.updateData(addData.Value,addData.Action);
                }
                catch (Exception ex)
                {
                    ViewBag.msg = ex.Message.ToString();
                    // The exception text is stored under the "Model" key, so it shows as a
                    // model-level error rather than against a field.
                    ModelState.AddModelError("Model", ViewBag.msg);
                }
            }
            else //user input error
            {
                // All validation messages are joined into one line. For example, two errors "A"
                // and "B" become "A | B".
                string _ErrorString = string.Join(" | ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ViewBag.msg = "Could not save data.  Please fix errors.\n\r" + _ErrorString;
            }

            ViewBag.Success = _IsSuccess;
            // pass the CRUD operations we had handled above as action result
            if (_IsSuccess == true)
            {
                return Json(addData.Value);
            }
            else
            {
                // A failed save returns 400 with the posted value, which lets the client grid
                // detect the failure.
                return BadRequest(addData.Value);
            }
        } //End AddUpdateData

        [HttpPost]
        public ActionResult AddUpdateAgent([FromBody]CRUDModel<AgentMaster> addData)
        {
            bool _IsSuccess = false;

            ViewBag.msg = ""; //to clear message in layout page.

            // Always 0 here, so this endpoint never takes the new-record path that AddAgent takes
            // with 1.
            int _isNewFlag = 0;            

            if (TryValidateModel(addData))//Is Model valid ?  Yes 
            {
                try
                {
                    _IsSuccess = _AgentBO.saveAgentRec(addData.Value, _isNewFlag);
                }
                catch (Exception ex)
                {
                    ViewBag.msg = ex.Message.ToString();
                    ModelState.AddModelError("Model", ViewBag.msg);
                }
            }
            else //user input error
            {
                string _ErrorString = string.Join(" | ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ViewBag.msg = "Could not save data.  Please fix errors.\n\r" + _ErrorString;
            }

            ViewBag.Success = _IsSuccess;
            // pass the CRUD operations we had handled above as action result
            if (_IsSuccess == true)
            {
                return Json(addData.Value);
            }
            else
            {
                return BadRequest(addData.Value);
            }

        } //End AddUpdateAgent

        [HttpPost]
        public ActionResult AddAgent([FromBody]CRUDModel<AgentMaster> addData)
        {
            //allow Inline Add in view.
            ViewBag.allowAdd = true;
            //allow Inline Delete in view.
            ViewBag.allowDelete = false;
            //allow Inline Edit in view.
            ViewBag.allowEdit = true;

            // 1 is passed to saveAgentRec so the record is saved as new.
            int _isNewFlag = 1;

            ViewBag.Success = false;

            ViewBag.msg = "";

            bool _IsSuccess = false;

            if (TryValidateModel(addData))//Is Model valid ?  Yes 
            {
                try
                {
                     _IsSuccess = _AgentBO.saveAgentRec(addData.Value, _isNewFlag);
                }
                catch (Exception ex)
                {
                    ViewBag.msg = ex.Message.ToString();
                    ModelState.AddModelError("Model", ViewBag.msg);
                }
            }
            else //user input error
            {
                string _ErrorString = string.Join(" | ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ViewBag.msg = "Could not save data.  Please fix errors.\n\r" + _ErrorString;
            }

            ViewBag.Success = _IsSuccess;
            // pass the CRUD operations we had handled above as action result
            if (_IsSuccess == true)
            {
                return Json(addData.Value);
            }
            else
            {
                return BadRequest(addData.Value);
            }

        } //End AddAgent

        //Action method to display default screen.
        [HttpGet]
        public IActionResult AddEditAgent([FromQuery]AgentMaster agentRec)
        {
            //allow Inline Add in view.
            ViewBag.allowAdd = true;
            //allow Inline Delete in view.
            ViewBag.allowDelete = false;
            //allow Inline Edit in view.
            ViewBag.allowEdit = true;

            if (TempData["privetecTempData"] != null)
            {
                ViewBag.Success = TempData["privetecTempData"];
                ViewBag.msg = TempData["msg"];
            }

            // Success starts false, so any path that does not load a record falls through to the
            // redirect below.
            ViewBag.Success = false;

            ViewBag.msg = "Operaton failed !";

            AgentMaster _agentMaster = null;

            // An AutoId of -1 marks a request for a new record, so the view gets 1 in that case
            // and 0 otherwise.
            ViewBag.isNewFlag = Convert.ToInt16(agentRec.AutoId == -1);

            if (agentRec != null && agentRec.AutoId != 0)
            {
                _agentMaster = _AgentBO.GetAgent(agentRec.AutoId);

                if(_agentMaster != null)
                {
                    ViewBag.Success = true;
                    ViewBag.msg = null;
                }
            }
            
            if (ViewBag.Success == false)
            {
                ViewBag.msg = privetecConfig.MsgDataNotFound;
                // TempData carries the status across the redirect, and Index copies it back into
                // ViewBag when "privetecTempData" is present.
                TempData["privetecTempData"] = ViewBag.Success;
                TempData["msg"] = ViewBag.msg;

                return RedirectToAction("Index");
            }
            else
            {
                ModelState.Clear(); //the query binds only AutoId, so its validation errors do not belong on the page.
                return View(_agentMaster);
            }
            
        }

        //this Action method should only be used for Current row editing
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Update(AgentMaster recAgentMaster, int isNewFlag = 0)
        {
            ViewBag.isNewFlag = isNewFlag; //serve as the update mode. Set the Edit Mode accordingly so that user will able to save the record instead of cancel.

            ViewBag.Success = false;

            // Only a deleted-record exception clears this flag. Other failures keep the user on
            // the form with the message so they can retry.
            bool Success = true;                        
            ViewBag.msg = ""; //to clear message in layout page.

            if (ModelState.IsValid)
            {
                try
                {
                    ViewBag.Success = _AgentBO.saveAgentRec(recAgentMaster, isNewFlag);
                    ViewBag.msg = "Successfully saved changes.";
                }
                catch(privetecRecordDeletedException delEx)
                {
                    Success = false;
                    ViewBag.msg = delEx.Message;
                }
                catch (Exception ex)
                {
                    // ViewBag.Success stays false, and MsgEditOnceAgain is appended to ask the
                    // user to retry.
                    ViewBag.msg = ex.Message + " " + privetecConfig.MsgEditOnceAgain;
                }
            }
            else
            {
                string _ErrorString = string.Join(" | ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ViewBag.msg = "Could not save data.  Please fix errors.\n\r" + _ErrorString;
            }

            if (Success == false)
            { 
                TempData["privetecTempData"] = ViewBag.Success;
                TempData["msg"] = ViewBag.msg;

                return RedirectToAction("Index");
            }
            else
            {
                // Clearing ModelState makes the form render from recAgentMaster instead of the
                // posted values held in ModelState.
                ModelState.Clear();
                return View("AddEditAgent", recAgentMaster);
            }
        }//End Update

        //this Action for Add Ahent record.
        //Jet take in AgentMaster object as parameter.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Add(AgentMaster recAgentMaster)
        {
            //allow Inline Add in view.
            ViewBag.allowAdd = true;
            //allow Inline Delete in view.
            ViewBag.allowDelete = false;
            //allow Inline Edit in view.
            ViewBag.allowEdit = true;

            int _isNewFlag = 1;

            ViewBag.Success = false;

            ViewBag.msg = ""; //to clear message in layout page.

            if (ModelState.IsValid)
            {
                try
                { 
                    ViewBag.Success = _AgentBO.saveAgentRec(recAgentMaster, _isNewFlag);
                    ViewBag.msg = "Successfully added data";
                }
                catch (Exception ex)
                {
                    ViewBag.msg = ex.Message + " " + privetecConfig.MsgEditOnceAgain;
                }
            }
            else
            {
                string _ErrorString = string.Join(" | ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ViewBag.msg = "Could not save data.  Please fix errors.\n\r" + _ErrorString;
            }

            // After a successful add the flag drops to 0, so the next post from this form edits
            // the saved record. On failure it stays 1 and the form remains in add mode.
            if(!ViewBag.Success)
            {
                ViewBag.isNewFlag = _isNewFlag;
            }
            else
            {
                ViewBag.isNewFlag = 0;
            }

            return View("AddEditAgent", recAgentMaster);
        }//End Add

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteAgent(AgentMaster agentRec)
        {
            bool _Success = false;

            // An AutoId of 0 skips the delete, so _Success stays false and the form is shown
            // again.
            if (agentRec != null && agentRec.AutoId != 0)
            {
                ViewBag.msg = "Data has been successfull deleted !";
                try
                {
                    _Success = _AgentBO.Delete(agentRec);
                }
                catch(privetecRecordDeletedException delExcep)
                {
                    // An already-deleted record counts as success because the record is gone
                    // either way. The exception text is shown on Index.
                    _Success = true;
                    ViewBag.msg = delExcep.Message;
                    
                }
                catch (Exception ex)
                {
                    ViewBag.msg = "Not able to delete record. " + ex.Message.ToString() + " " + privetecConfig.MsgDeleteOnceAgain;
                }
            }
            ViewBag.Success = _Success;

            if (_Success == false)
            {
                // Clearing ModelState lets the form redisplay agentRec as it was bound, without
                // posted-value overrides.
                ModelState.Clear();
                return View("AddEditAgent", agentRec);
            }
            else
            {
                TempData["privetecTempData"] = ViewBag.Success;
                TempData["msg"] = ViewBag.msg;


                return RedirectToAction("Index");
            }

        }//End Delete


        //Action method to display default screen.
        [HttpGet]
        public IActionResult ViewAgent([FromQuery]AgentMaster pAgent)
        {
             
            // A missing query binding returns an empty 200 instead of a view.
            if (pAgent != null)
            {
                return View(_AgentBO.GetAgent(pAgent.AutoId));
            }
            else
            {
                return Ok();
            }

        }
        


        // To get record using lookup

        [HttpPost]
        public JsonResult SelectCountry([FromBody]DataManager dataRequest)
        {
            // Lookups always return the first LookupRecCount matches and ignore any paging the
            // client sent.
            dataRequest.Take = privetecConfig.LookupRecCount;
            dataRequest.Skip = 0;

            // Every filter, and the nested predicates of the first one, is switched to "contains",
            // so typed text matches anywhere in the value.
            if (dataRequest.Where != null && dataRequest.Where[0] != null)
            {
                foreach (WhereFilter item in dataRequest.Where)
                {
                    item.Operator = "contains";
                    if (dataRequest.Where[0].predicates != null)
                    {
                        foreach (WhereFilter wf in dataRequest.Where[0].predicates)
                        {
                            wf.Operator = "contains";
                        }
                    }
                }
            }

            System.Collections.IEnumerable _Country = _AgentBO.SelectCountry(dataRequest);

            return Json(_Country);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // AgentBO is disposed only on the managed path, and before the base controller
                // cleans up.
                _AgentBO.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
