-- The lobby's Lua main, version 1.1.0 from the resource server: it also loads the new Hall module.
local hall = require 'Lua.Hall'
local frames = 0

function awake()
    print("Main.lua awake, resources " .. CS.ResourcesManager.instance.m_Version)
end

function start()
    print("Main.lua start: " .. hall.title)
end

function update()
    frames = frames + 1
end

function ondestroy()
    print("Main.lua ondestroy after " .. frames .. " frames")
end
