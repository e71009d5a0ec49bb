-- The Lua entry (the downloaded code file): reports that it ran through the BRDataManager wrap.
print("the Lua entry runs")
ETModel.BRDataManager.New():OnCommonCustomEvent("lua_entry_run")
